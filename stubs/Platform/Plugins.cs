// Stand-ins for the plugins the app uses: Xam.Plugins.Settings (a key/value store kept in one
// file), Acr.UserDialogs (toasts print; questions print and read their answer from the device's
// input), Xam.Plugin.Vibrate (prints), Plugin.CurrentActivity and DeviceMotion.Plugin.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);
        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        /// <summary>
        /// MILL_SETTINGS names the file; without it the settings live in the user's data folder.
        /// </summary>
        private static string FilePath => Environment.GetEnvironmentVariable("MILL_SETTINGS") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MillTogether", "settings.json");

        private static FileSettings _current;

        public static ISettings Current
        {
            get
            {
                // Unlike the plugin's one store, this reloads from file whenever MILL_SETTINGS
                // names another path.
                if (_current == null || _current.Path != FilePath)
                    _current = new FileSettings(FilePath);
                return _current;
            }
        }

        private class FileSettings : ISettings
        {
            private readonly Dictionary<string, string> _values;
            internal readonly string Path;

            internal FileSettings(string path)
            {
                Path = path;
                _values = File.Exists(path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                    : new Dictionary<string, string>();
            }

            public T GetValueOrDefault<T>(string key, T defaultValue)
            {
                lock (_values)
                {
                    return _values.TryGetValue(key, out var value)
                        ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture)
                        : defaultValue;
                }
            }

            public bool AddOrUpdateValue<T>(string key, T value)
            {
                lock (_values)
                {
                    if (value == null)
                        _values.Remove(key);
                    else
                        _values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)));
                    File.WriteAllText(Path, JsonConvert.SerializeObject(_values, Formatting.Indented));
                }
                return true;
            }
        }
    }
}

namespace Acr.UserDialogs
{
    public class UserDialogs
    {
        public static UserDialogs Instance { get; private set; }

        /// <summary>
        /// The activity is ignored in this stub.
        /// </summary>
        public static void Init(Android.App.Activity activity)
        {
            Instance = new UserDialogs();
        }

        public void Toast(string message) => Console.WriteLine("Toast: " + message);

        /// <summary>
        /// The duration is ignored here; Acr.UserDialogs shows the toast for that long.
        /// </summary>
        public void Toast(string message, TimeSpan duration) => Toast(message);

        public Task<bool> ConfirmAsync(string message)
        {
            Console.WriteLine("Dialog: " + message + " [y/n]");
            var answer = Console.ReadLine()?.Trim().ToLowerInvariant();
            return Task.FromResult(answer == "y" || answer == "yes");
        }

        /// <summary>
        /// The answer is an option's number or its text; anything else cancels.
        /// </summary>
        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            Console.WriteLine("Dialog: " + title);
            var options = new List<string>(buttons);
            options.Add(cancel);
            for (int i = 0; i < options.Count; i++)
                Console.WriteLine($"  {i + 1}. {options[i]}");
            var answer = Console.ReadLine()?.Trim();
            if (int.TryParse(answer, out var number) && number >= 1 && number <= options.Count)
                return Task.FromResult(options[number - 1]);
            return Task.FromResult(options.Find(o => string.Equals(o, answer, StringComparison.OrdinalIgnoreCase)) ?? cancel);
        }
    }
}

namespace Plugin.Vibrate
{
    public class CrossVibrate
    {
        public static CrossVibrate Current { get; } = new CrossVibrate();

        public void Vibration() => Console.WriteLine("Vibrate");
    }
}

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        /// <summary>
        /// The activity Android created last.
        /// </summary>
        public Android.App.Activity Activity { get; internal set; }
    }
}

namespace DeviceMotion.Plugin.Abstractions
{
    public enum MotionSensorType
    {
        Accelerometer
    }

    public enum MotionSensorDelay
    {
        Default
    }

    public class SensorValueChangedEventArgs : EventArgs
    {
    }
}

namespace DeviceMotion.Plugin
{
    using DeviceMotion.Plugin.Abstractions;

    /// <summary>
    /// The stand-in device has no motion sensor: starting and stopping do nothing.
    /// </summary>
    public class CrossDeviceMotion
    {
        public static CrossDeviceMotion Current { get; } = new CrossDeviceMotion();

        /// <summary>
        /// Never raised here, unlike the plugin, which raises it with each sensor reading once
        /// started.
        /// </summary>
        public event EventHandler<SensorValueChangedEventArgs> SensorValueChanged;

        public void Start(MotionSensorType sensorType, MotionSensorDelay delay) { }

        public void Stop(MotionSensorType sensorType) { }
    }
}
