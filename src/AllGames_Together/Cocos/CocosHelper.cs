/*
 * Plays, preloads and unloads sound effects through the shared CocosSharp audio engine, using each
 * SoundEffect member's name as the effect key. PlayEffect also vibrates through the game activity
 * when the current user has enabled it.
 */
using CocosSharp;

namespace AllGames_Together.Cocos {
    internal static class CocosHelper {
        internal static void PlayEffect(SoundEffect effect, Interfaces.IGameActivty gameActivty, bool allowVibrate = true) {
            if (Models.User.Current.Sound) {
                CCAudioEngine.SharedEngine.PlayEffect(effect.ToString());
            }

            // Vibration needs both the user's setting and the caller's allowVibrate flag, so a
            // caller can keep the sound but suppress vibration.
            if (Models.User.Current.Vibrate && allowVibrate) {
                gameActivty.Vibrate();
            }
        }

        internal static void PreloadSoundEffects() {
            foreach (var sound in System.Enum.GetValues(typeof(SoundEffect))) {
                CCAudioEngine.SharedEngine.PreloadEffect(sound.ToString());
            }
        }

        internal static void UnloadSoundEffects() {
            foreach (var sound in System.Enum.GetValues(typeof(SoundEffect))) {
                CCAudioEngine.SharedEngine.UnloadEffect(sound.ToString());
            }
        }

    }
}
