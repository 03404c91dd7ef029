using System;
using AllGames_Together.Services;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Acr.UserDialogs;
using System.Threading;
using AllGames_Together.Models;
using Android.App;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using Plugin.CurrentActivity;
using System.Reflection;

namespace AllGames_Together.Helpers
{
    static class Helper
    {

        /// <summary>
        /// Uses the absolute difference, so a future time reads the same as a past one. Each limit
        /// sits at a rounding midpoint so the rounded value never reaches the next unit: 59.4 min
        /// gives "59 minutes", 59.5 min gives "an hour".
        /// </summary>
        internal static string TimeToString(DateTimeOffset time)
        {
            var diffTime = DateTimeOffset.UtcNow.Subtract(time).Duration();
            // 0.95 minutes is 57 seconds. Anything from there up to 1.5 minutes rounds to 1 and
            // reads "a minute ago".
            if (diffTime.TotalMinutes < 0.95)
                return AllGamesLib.AppResources.Couple_of_seconds_ago;
            if (diffTime.TotalMinutes < 59.5)
            {
                var textMinutes = (int)Math.Round(diffTime.TotalMinutes, 0);
                return textMinutes == 1 ? AllGamesLib.AppResources.A_minute_ago : string.Format(AllGamesLib.AppResources._0__minutes_ago, textMinutes);
            }
            if (diffTime.TotalHours < 23.5)
            {
                var textHours = (int)Math.Round(diffTime.TotalHours, 0);
                return textHours == 1 ? AllGamesLib.AppResources.An_hour_ago : string.Format(AllGamesLib.AppResources._0__hours_ago, textHours);
            }
            if (diffTime.TotalDays < 29.5)
            {
                var textDays = (int)Math.Round(diffTime.TotalDays, 0);
                return textDays == 1 ? AllGamesLib.AppResources.A_day_ago : string.Format(AllGamesLib.AppResources._0__days_ago, textDays);
            }
            if (diffTime.TotalDays < 364.5)
            {
                // A month counts as 30 days. 29.5 days gives 0.98, shown as one month, and 364
                // days gives 12.1, shown as 12 months.
                var textMonths = (int)Math.Round(diffTime.TotalDays / 30, 0);
                return textMonths == 1 ? AllGamesLib.AppResources.A_month_ago : string.Format(AllGamesLib.AppResources._0__months_ago, textMonths);
            }
            if (diffTime.TotalDays > 364.4)
            {
                // A year counts as 365 days. 547 days gives 1.499, shown as 1 year, and 548 days
                // gives 1.501, shown as 2 years.
                var textYears = (int)Math.Round(diffTime.TotalDays / 365, 0);
                return textYears == 1 ? AllGamesLib.AppResources.A_year_ago : string.Format(AllGamesLib.AppResources._0__years_ago, textYears);
            }
            return null;
        }

        /// <summary>
        /// Hashes the ASCII bytes, so every non-ASCII character becomes '?' first. Strings that
        /// differ only there hash the same. The output is 32 uppercase hex characters.
        /// </summary>
        public static string CalculateMd5Hash(string input)
        {
            var md5 = MD5.Create();
            var inputBytes = Encoding.ASCII.GetBytes(input);
            var hash = md5.ComputeHash(inputBytes);
            var sb = new StringBuilder();
            for (var i = 0; i < hash.Length; i++)
                sb.Append(hash[i].ToString("X2"));
            return sb.ToString();
        }

        /// <summary>
        /// A null or empty message shows nothing, and 0 ms uses the toast library's default
        /// duration. Any exception is logged and swallowed.
        /// </summary>
        internal static void ShowToast(string message, int milliseconds = 0)
        {
            try {
                if (!string.IsNullOrEmpty(message)) {
                    if (milliseconds == 0) {
                        UserDialogs.Instance.Toast(message);
                    } else {
                        UserDialogs.Instance.Toast(message, TimeSpan.FromMilliseconds(milliseconds));
                    }
                }
            } catch (Exception ex) {
                DebugHelper.Log(ex);
            }
        }

        internal static async Task Wait(int milliseconds)
        {
            await Task.Run(() => { return Task.Delay(milliseconds); });
        }

        internal static async Task Wait(CancellationToken ct)
        {
            // Task.Delay(Int32.MaxValue) is about 24.8 days, so in practice this waits until ct is
            // cancelled. The cancellation reaches the caller as an exception.
            await Task.Run(() => { return Task.Delay(Int32.MaxValue, ct); },ct);
        }

        internal static async Task Wait(int milliseconds, CancellationToken ct)
        {
            await Task.Run(() => { return Task.Delay(milliseconds, ct); }, ct);
        }

        /// <summary>
        /// A timeout of 0 waits with no limit. Any other value cancels the wait's token after that
        /// many milliseconds.
        /// </summary>
        internal static async Task Wait(AutoResetEventAsync autoResetEvent, Int32 timeout = 0)
        {
            if (timeout == 0)
            {
                await Task.Run(async () =>
                {
                    await autoResetEvent.WaitAsync();
                });
            }
            else
            {
                await Task.Run(async () =>
                {
                    var tokenSource = new CancellationTokenSource(timeout);
                    await autoResetEvent.WaitAsync(tokenSource.Token);
                });
            }
        }

        internal static async Task Wait(AutoResetEventAsync autoResetEvent, CancellationToken token)
        {
            await Task.Run(async () =>
            {
                await autoResetEvent.WaitAsync(token);
            }, token);
        }

        /// <summary>
        /// Only a JSON object counts as valid. Arrays and plain values make JObject.Parse throw
        /// JsonReaderException and return false. Other exceptions propagate.
        /// </summary>
        internal static bool ValidateJSON(string s)
        {
            try
            {
                JObject.Parse(s);
                return true;
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                return false;
            }
        }

        internal static bool IsAttributeDefined(PropertyInfo propertyInfo, Type attributeType)
        {
            return Attribute.IsDefined(propertyInfo, attributeType);
        }

        /// <summary>
        /// The task completes once the action has run on the main thread. An exception from the
        /// action surfaces through the task, not on the main thread.
        /// </summary>
        internal static Task BeginInvokeOnMainThreadAsync(Action action)
        {
            var tcs = new TaskCompletionSource<object>();
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Run the action and signal success
                    action();
                    tcs.SetResult(null);
                }
                catch (Exception ex)
                {
                    // Signal failure
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;

        }
    }
}
