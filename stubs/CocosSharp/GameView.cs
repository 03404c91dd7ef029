// Stand-in for CocosSharp's game view, content manager, input events and audio engine, and for
// CocosSharp.Forms' CocosSharpView.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Xamarin.Forms;

namespace CocosSharp
{
    public class CCContentManager
    {
        public static CCContentManager SharedContentManager { get; } = new CCContentManager();

        public string RootDirectory { get; set; } = "";
    }

    public class CCGameView
    {
        public CCContentManager ContentManager => CCContentManager.SharedContentManager;

        public CCSizeI DesignResolution { get; set; }

        public CCViewResolutionPolicy ResolutionPolicy { get; set; }

        public bool Paused { get; set; }

        public CCScene RunningScene { get; private set; }

        public void RunWithScene(CCScene scene) => RunningScene = scene;
    }

    public class CCEvent
    {
    }

    public class CCTouch
    {
        public CCTouch(CCPoint location)
        {
            Location = location;
        }

        public CCPoint Location { get; }
    }

    public enum CCKeys
    {
        Back
    }

    public class CCEventKeyboard : CCEvent
    {
        public CCEventKeyboard(CCKeys keys)
        {
            Keys = keys;
        }

        public CCKeys Keys { get; }
    }

    public abstract class CCEventListener
    {
    }

    public class CCEventListenerTouchAllAtOnce : CCEventListener
    {
        public Action<List<CCTouch>, CCEvent> OnTouchesBegan { get; set; }

        public Action<List<CCTouch>, CCEvent> OnTouchesEnded { get; set; }
    }

    public class CCEventListenerKeyboard : CCEventListener
    {
        public Action<CCEventKeyboard> OnKeyReleased { get; set; }
    }

    /// <summary>
    /// Effects are known by name; playing one prints it.
    /// </summary>
    public class CCAudioEngine
    {
        public static CCAudioEngine SharedEngine { get; } = new CCAudioEngine();

        public void PreloadEffect(string name)
        {
            _ = OpenALSoundController.GetInstance;
        }

        /// <summary>
        /// Plays nothing, unlike CocosSharp; it prints the effect's name instead.
        /// </summary>
        public void PlayEffect(string name)
        {
            _ = OpenALSoundController.GetInstance;
            Console.WriteLine("Sound: " + name);
        }

        /// <summary>
        /// Does nothing here, where CocosSharp frees the loaded effect.
        /// </summary>
        public void UnloadEffect(string name) { }
    }

    /// <summary>
    /// The platform creates a CCGameView for the view when it is shown and raises ViewCreated with
    /// the game view as sender.
    /// </summary>
    public class CocosSharpView : View
    {
        public static readonly BindableProperty ViewCreatedProperty =
            BindableProperty.Create(nameof(ViewCreated), typeof(EventHandler<EventArgs>), typeof(CocosSharpView));

        public static readonly BindableProperty ResolutionPolicyProperty =
            BindableProperty.Create(nameof(ResolutionPolicy), typeof(CCViewResolutionPolicy), typeof(CocosSharpView), CCViewResolutionPolicy.ShowAll);

        public EventHandler<EventArgs> ViewCreated
        {
            get => (EventHandler<EventArgs>)GetValue(ViewCreatedProperty);
            set => SetValue(ViewCreatedProperty, value);
        }

        public CCViewResolutionPolicy ResolutionPolicy
        {
            get => (CCViewResolutionPolicy)GetValue(ResolutionPolicyProperty);
            set => SetValue(ResolutionPolicyProperty, value);
        }
    }
}
