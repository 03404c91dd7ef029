// Stand-in for MonoGame's Android sound device (Microsoft.Xna.Framework.Audio): it exists once
// the audio engine has loaded or played a sound; pausing and resuming print.
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public class OpenALSoundController
    {
        private static OpenALSoundController _instance;

        public static bool HasInstance => _instance != null;

        public static OpenALSoundController GetInstance => _instance ?? (_instance = new OpenALSoundController());

        public void PauseALCDevice() => Console.WriteLine("Sound device paused");

        public void ResumeALCDevice() => Console.WriteLine("Sound device resumed");
    }
}
