/*
 * Abstract base for a CocosSharp game layer. Concrete games supply the turn workflow (Refresh,
 * Revert, Confirm, Redo) and the prompt shown on the user's turn. This base holds state they
 * share: window size, sprite sheet, owning scene, pause flag and a random service. It also offers
 * font sizing and a status-line helper, which reads the scene's game status and passes a localized
 * message to the scene callback, awaiting GetTurnText only when it is the user's turn.
 */
using AllGames_Together.Helpers;
using AllGames_Together.Interfaces;
using CocosSharp;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AllGames_Together.Cocos {
    internal abstract class OneLayer : CCLayerColor {
        protected const int AnimationDivider = 10;

        abstract internal Task Refresh(bool animate);
        abstract internal Task Revert();
        abstract internal Task Confirm();
        abstract internal Task Redo();
        abstract protected Task<string> GetTurnText();

        abstract internal bool Unconfirmed { get; }
        protected AllGamesLib.Services.RandomService RandomService { get; set; } = new AllGamesLib.Services.RandomService();

        public OneLayer(CCColor4B? color = default(CCColor4B?)) : base(color) { }

        protected CCSize WindowSize { get; set; }

        protected CCSpriteSheet SpriteSheet { get; set; }
        protected OneScene OneScene { get; set; }

        /// <summary>
        /// By default the revert control shows exactly while a move is still unconfirmed;
        /// subclasses may override this.
        /// </summary>
        internal virtual bool RevertVisible => Unconfirmed;

        /// <summary>
        /// Resuming also unpauses the game view when one exists, while PauseGame sets only the
        /// layer's own flag.
        /// </summary>
        internal virtual void ResumeGame() {
            if (GameView != null) {
                GameView.Paused = false;
            }

            Paused = false;
            DebugHelper.Log("Resumed Game");
        }

        internal virtual void PauseGame() {
            Paused = true;
            DebugHelper.Log("Paused Game");
        }

        internal bool Paused { get; set; }

        protected string SystemFont { get { return "fonts/russo.ttf"; } }

        /// <summary>
        /// Divides the wanted size by the platform display service's scale factor, or by 1 when no
        /// service is registered. For example, a target of 24 with a factor of 2 gives 12.
        /// </summary>
        protected float SystemFontSize(int targetSize) {
            float scale = 1;
            var d = DependencyService.Get<IDisplayService>();
            if (d != null) {
                scale = d.GetScaleFactor();
            }

            return targetSize / scale;
        }

        /// <summary>
        /// As an async void method it returns to the caller before a MyTurn text arrives, and the
        /// caller cannot await it or catch its exceptions.
        /// </summary>
        protected async void RefreshStatusText() {
            switch (OneScene.Game.Status) {
                case AllGamesLib.Enums.GameStatus.MyTurn:
                    OneScene.Callback.RefreshStatusText(await GetTurnText());
                    break;
                case AllGamesLib.Enums.GameStatus.NotMyTurn:
                    OneScene.Callback.RefreshStatusText(AllGamesLib.AppResources.Wait_for_opponent_);
                    break;
                case AllGamesLib.Enums.GameStatus.NoSecondPlayer:
                    OneScene.Callback.RefreshStatusText(AllGamesLib.AppResources.Waiting_for_player_to_join_);
                    break;
                case AllGamesLib.Enums.GameStatus.Ended:
                    // For an ended game the message depends on the game's finishing turn. A
                    // special turn kind not listed below sets no text, while an unlisted game
                    // status throws.
                    var endTurn = OneScene.Game.EndTurn;
                    switch (endTurn.SpecialTurn) {
                        case Models.SpecialTurn.Win:
                            OneScene.Callback.RefreshStatusText(string.Format(AllGamesLib.AppResources._0__has_won_, endTurn.GetName(OneScene.Game)));
                            break;
                        case Models.SpecialTurn.Lost:
                            OneScene.Callback.RefreshStatusText(string.Format(AllGamesLib.AppResources._0__has_lost_, endTurn.GetName(OneScene.Game)));
                            break;
                        case Models.SpecialTurn.GiveUp:
                            OneScene.Callback.RefreshStatusText(string.Format(AllGamesLib.AppResources._0__gave_up_, endTurn.GetName(OneScene.Game)));
                            break;
                        case Models.SpecialTurn.AcceptEven:
                            OneScene.Callback.RefreshStatusText(AllGamesLib.AppResources.Game_ended_in_a_draw_);
                            break;
                    }
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
