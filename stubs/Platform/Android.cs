// Stand-in for Android (Mono.Android) and Java.Util: only the members the app calls, plus the
// lifecycle calls that the stand-in device makes as Android would.
using System;
using System.Globalization;

namespace Android.App
{
    public class Activity
    {
        public Android.Views.Window Window { get; } = new Android.Views.Window();

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            // Android's Activity never does this; here the base call sets the plugin's current
            // activity.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = this;
        }

        protected virtual void OnStart() { }

        protected virtual void OnResume() { }

        protected virtual void OnPause() { }

        // What Android itself calls on the activity.
        public void PerformCreate(Android.OS.Bundle bundle) => OnCreate(bundle);
        public void PerformStart() => OnStart();
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        P = 28
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always P here, not the device's level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128
    }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }

        public Android.Graphics.Color StatusBarColor { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public byte A, R, G, B;

        /// <summary>
        /// Reads "#RRGGBB" or "#AARRGGBB", as Android does; anything else is refused.
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            // Android also takes names such as "red"; this stub refuses them.
            if (colorString == null || colorString[0] != '#' || (colorString.Length != 7 && colorString.Length != 9))
                throw new ArgumentException("Unknown color: " + colorString);
            var value = uint.Parse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (colorString.Length == 7)
                value |= 0xFF000000;
            return new Color { A = (byte)(value >> 24), R = (byte)(value >> 16), G = (byte)(value >> 8), B = (byte)value };
        }
    }
}

namespace Java.Util
{
    public class Locale
    {
        private readonly string _name;

        private Locale(string name) { _name = name; }

        /// <summary>
        /// The machine's locale, written as Java does ("en_US").
        /// </summary>
        public static Locale Default => new Locale(CultureInfo.CurrentCulture.Name.Replace("-", "_"));

        public override string ToString() => _name;
    }
}
