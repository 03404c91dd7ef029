/*
 * Hosts the Xamarin.Forms app as the Android entry activity. It sets the tab and toolbar layouts,
 * starts the dialog library and Forms, and loads the shared App. It also pauses and resumes the
 * OpenAL audio device along with the activity, whenever a sound controller exists.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.OS;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace MillTogether.Droid
{
    /// <summary>
    /// Screen size and orientation are listed in ConfigurationChanges, so rotating the device does
    /// not recreate the activity and its running game.
    /// </summary>
    [Activity(Label = "Nine Men's Morris", Icon = "@mipmap/ic_launcher", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // These layout resources are assigned before base.OnCreate so the base activity has
            // them when it builds its views.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

          
            Acr.UserDialogs.UserDialogs.Init(this);
            global::Xamarin.Forms.Forms.Init(this, bundle);
          
      
            LoadApplication(new App());
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (OpenALSoundController.HasInstance)
            {
                OpenALSoundController.GetInstance.PauseALCDevice();
            }
           
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (OpenALSoundController.HasInstance)
            {
                OpenALSoundController.GetInstance.ResumeALCDevice();
            }
        }
    }
}
