/*
 * Android display service, registered with the Xamarin.Forms dependency service, that reports a
 * fixed scale factor and switches the current activity's keep-screen-on window flag off or on. If
 * the activity or window cannot be reached, the error is logged and the call returns without
 * throwing.
 */
using System;
using AllGames_Together.Droid.DependencyServices;
using AllGames_Together.Helpers;
using AllGames_Together.Interfaces;
using Plugin.CurrentActivity;
using Xamarin.Forms;

[assembly: Dependency(typeof(DisplayService))]
namespace AllGames_Together.Droid.DependencyServices
{
    public class DisplayService : IDisplayService
    {
        public float GetScaleFactor()
        {
            // Fixed at 1 whatever the device's density.
            return 1;
        }

        public void ReleaseAwake()
        {
            try
            {
                CrossCurrentActivity.Current.Activity.Window.ClearFlags(Android.Views.WindowManagerFlags.KeepScreenOn);
            }
            catch (Exception e)
            {
                DebugHelper.Log(e);
            }
        }

        public void RequestAwake()
        {
            try
            {
                CrossCurrentActivity.Current.Activity.Window.ClearFlags(Android.Views.WindowManagerFlags.KeepScreenOn);
                CrossCurrentActivity.Current.Activity.Window.AddFlags(Android.Views.WindowManagerFlags.KeepScreenOn);
            }
            catch (Exception e)
            {
                DebugHelper.Log(e);
            }
        }
    }
}
