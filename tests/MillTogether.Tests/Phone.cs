using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using AllGames_Together.Models;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MillTogether.Tests
{
    /// <summary>
    /// The stand-in device on a settings file of its own, driven as a person would: each line is
    /// typed in turn, a dialog reads its answer from the next one. "tap NAME" taps the button the
    /// last screen shows with that text or image; a board spot is named a1 (bottom left) to g7.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        private readonly string _settingsFile = Path.Combine(Path.GetTempPath(), "mill-test-" + Guid.NewGuid() + ".json");
        private readonly TextWriter _console = Console.Out;
        private StandInDevice _device;
        private StringWriter _output;

        public Phone()
        {
            Environment.SetEnvironmentVariable("MILL_SETTINGS", _settingsFile);
        }

        public string Screen { get; private set; } = "";

        /// <summary>
        /// Starts the app as a new process would: no user in memory, only the settings file.
        /// </summary>
        public string Start()
        {
            typeof(User).GetField("_user", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            _device = new StandInDevice();
            return Capture(() => _device.Start());
        }

        public string Do(params string[] lines)
        {
            return Capture(() =>
            {
                Console.SetIn(new StringReader(string.Join("\n", lines)));
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    var name = Regex.Match(line, "^tap (.*[^0-9].*)$");
                    if (name.Success)
                        line = "tap " + Regex.Match(Screen, @"\[(\d+)\] " + Regex.Escape(name.Groups[1].Value) + "\n").Groups[1].Value;
                    _device.Input(line);
                    Screen = LastScreen(_output.ToString());
                }
            });
        }

        /// <summary>
        /// Touches spots in turn: "a1 d1" puts two men, "c3-d3" selects c3 and moves it to d3.
        /// </summary>
        public string Play(string spots) => Do(spots.Split(' ', '-').Select(Touch).ToArray());

        public static string Touch(string spot) => $"touch {At(spot[0] - 'a')} {At(spot[1] - '1')}";

        public static int At(int index) => new[] { 100, 233, 366, 500, 633, 766, 900 }[index];

        public static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        private static string LastScreen(string output) => output.Substring(Math.Max(0, output.LastIndexOf("====", output.LastIndexOf("====") - 1, StringComparison.Ordinal)));

        private string Capture(Action action)
        {
            var output = _output = new StringWriter { NewLine = "\n" };
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(_console);
            }
            Screen = LastScreen(output.ToString());
            return output.ToString();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MILL_SETTINGS", null);
            File.Delete(_settingsFile);
        }
    }
}
