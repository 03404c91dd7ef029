/*
 * Android service, registered with the Xamarin.Forms dependency service, that colors the current
 * activity's status bar from a hex string.
 */
using AllGamesLib.Interfaces;
using Plugin.CurrentActivity;
using Xamarin.Forms;

[assembly: Dependency(typeof(AllGames_Together.Droid.DependencyServices.SetStatusBarColor))]
namespace AllGames_Together.Droid.DependencyServices
{
    public class SetStatusBarColor : ISetStatusBarColor
    {
        public void SetColor(string hex)
        {
            // Below API level 21 nothing changes; a null or empty hex uses the fixed default
            // color.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                CrossCurrentActivity.Current.Activity.Window.SetStatusBarColor(string.IsNullOrEmpty(hex) ? GetDefaultColor() : Android.Graphics.Color.ParseColor(hex));
        }

        private Android.Graphics.Color GetDefaultColor()
        {
            return Android.Graphics.Color.ParseColor("#1e2864");
        }
    }
}
