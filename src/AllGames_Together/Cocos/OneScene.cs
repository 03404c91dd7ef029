using CocosSharp;
using AllGames_Together.Interfaces;
using DeviceMotion.Plugin;
using DeviceMotion.Plugin.Abstractions;
using System.Threading.Tasks;
using AllGamesLib.Interfaces;
using AllGames_Together.Models;
using Xamarin.Forms;
using AllGamesLib.Enums;
using System;

namespace AllGames_Together.Cocos
{
    /// <summary>
    /// Scene for one CocosGame: holds a single MillLayer and passes accelerometer and microphone
    /// readings on to its own events.
    /// </summary>
    internal class OneScene : CCScene, IScene
    {
        private bool _isMeasuringVolume;
        private ISoundLevel _soundLevel;
        private GameStatus? _lastGameStatus;
        private int _lastTurnCount;
        /// <summary>
        /// Bumped on every StartAudioSensor call; each timer keeps the value from its own start and
        /// compares against it.
        /// </summary>
        private int _audioSensorStarts;

        internal CocosGame Game { get; set; }

        internal OneScene(CCGameView window, CocosGame game, IGameActivty callback) : base(window)
        {
            this.Callback = callback;
            var listenerKeyboard = new CCEventListenerKeyboard();
            listenerKeyboard.OnKeyReleased = OnKeyReleased;
            AddEventListener(listenerKeyboard);
            Game = game;
            AddAppropiateLayer();
        }

        void AddAppropiateLayer()
        {
            // The design size is cut to whole pixels. ShowAll scales the scene so the whole design
            // area stays visible on any screen.
            GameView.DesignResolution = new CCSizeI((int)Game.DesignResolution.Width, (int)Game.DesignResolution.Height);
            GameView.ResolutionPolicy = CCViewResolutionPolicy.ShowAll;
            MainLayer = new MillLayer(this);
            AddChild(MainLayer);
        }
                
        internal event EventHandler<SensorValueChangedEventArgs> MotionSensorValueChanged;
        internal event EventHandler<double> AudioSensorValueChanged;

        internal void StartMotionSensor(MotionSensorDelay delay)
        {
            CrossDeviceMotion.Current.Start(MotionSensorType.Accelerometer, delay);
            // Each call adds another handler, so every start needs a matching StopMotionSensor or
            // readings are raised once per start.
            CrossDeviceMotion.Current.SensorValueChanged += CurrentOnSensorValueChanged;
            
        }

        internal void StopMotionSensor()
        {
            CrossDeviceMotion.Current.Stop(MotionSensorType.Accelerometer);
            CrossDeviceMotion.Current.SensorValueChanged -= CurrentOnSensorValueChanged;
        }

        internal void StartAudioSensor(int intervall)
        {
            _isMeasuringVolume = true;
            _soundLevel = DependencyService.Get<ISoundLevel>();
            _soundLevel.Start();
            // A timer of an earlier start ends at its next tick, so only the newest one measures.
            var start = ++_audioSensorStarts;
            Device.StartTimer(TimeSpan.FromMilliseconds(intervall), () => start == _audioSensorStarts && AudioTicked());
        }

        /// <summary>
        /// Returning false ends the Device timer. The sound source is stopped here, on the first
        /// tick after StopAudioSensor, not when that method is called.
        /// </summary>
        bool AudioTicked()
        {
            if (_isMeasuringVolume)
            {
                var volume = _soundLevel.GetLevel();
                AudioSensorValueChanged?.Invoke(_soundLevel,volume);
            }
            else
            {
                _soundLevel.Stop();
                return false;
            }
            return true;
        }
        internal void StopAudioSensor()
        {
            // Only clears the flag; the microphone keeps running until the current timer's next
            // tick, up to one interval later.
            _isMeasuringVolume = false;
        }

        void CurrentOnSensorValueChanged(object sender, SensorValueChangedEventArgs sensorValueChangedEventArgs)
        {
            MotionSensorValueChanged?.Invoke(sender,sensorValueChangedEventArgs);
        }

        OneLayer MainLayer { get; set; }

        internal IGameActivty Callback { get; set; }

        public async Task Confirm()
        {
            await MainLayer.Confirm();
        }

        internal bool Unconfirmed => MainLayer.Unconfirmed;

        internal bool RevertVisible => MainLayer.RevertVisible;

        public async Task Back()
        {
            Callback.ShowConfirmButton(false);
            if (MainLayer.RevertVisible)
                await MainLayer.Revert();
        }

        private void OnKeyReleased(CCEventKeyboard ccEventKeyboard)
        {
            if(ccEventKeyboard.Keys == CCKeys.Back)
                Back();
        }

        /// <summary>
        /// For the same game id, the layer is redrawn only when the status or the turn count
        /// changed, so repeated identical refreshes cost nothing. A different id rebuilds the layer
        /// without calling its Refresh.
        /// </summary>
        public async Task Refresh(CocosGame cocosGame,bool animate)
        {
            if (string.Equals(cocosGame.Id, Game.Id,StringComparison.Ordinal))
            {
                // No status is stored after construction or a game switch, so the first refresh
                // always redraws.
                if (_lastGameStatus.HasValue)
                {
                    if (_lastGameStatus.Value != cocosGame.Status || _lastTurnCount != cocosGame.Turns.Count)
                    {
                        _lastGameStatus = cocosGame.Status;
                        _lastTurnCount = cocosGame.Turns.Count;
                        await MainLayer.Refresh(animate);
                    }
                }
                else
                {
                    _lastGameStatus = cocosGame.Status;
                    _lastTurnCount = cocosGame.Turns.Count;
                    await MainLayer.Refresh(animate);
                }
            }
            else
            {
                //clear all, the scene is now for a different game
                _lastGameStatus = null;
                _lastTurnCount = 0;
                this.RemoveAllChildren();
                // Game must be assigned before AddAppropiateLayer, which reads its design
                // resolution.
                Game = cocosGame;
                AddAppropiateLayer();
            }
        }

        /// <summary>
        /// A Redo that arrives while another is still awaiting returns at once; it is not queued.
        /// </summary>
        bool _lockRedo;
        public async Task Redo()
        {
            if (!_lockRedo)
            {
                _lockRedo = true;
                // Redo runs only when at least one turn exists and it is this player's turn.
                if (Game.Turns.Count > 0 && Game.Status == GameStatus.MyTurn)
                {
                    await MainLayer.Redo();
                }
                _lockRedo = false;
            }
            
        }

        public void PauseGame()
        {
            MainLayer?.PauseGame();
        }

        public void ResumeGame()
        {
            MainLayer?.ResumeGame();
        }
    }
}
