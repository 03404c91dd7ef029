/*
 * Drives a game page whose board is a CocosSharp scene. Init stores the game, wires the page's
 * commands and subscribes to the game's changes, but the scene is only built later, when the view
 * invokes CocosViewCreatedEvent. Most actions end in SetBar, which recomputes the visibility flags
 * from the game's turns and status and from the scene's revert and unconfirmed flags. The Scene
 * property is null until the view exists, so undo, redo and redraw check it first. Redraws and
 * colour notifications are posted to the main thread, and appearing or disappearing resumes or
 * pauses the scene and holds or releases the screen-awake request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AllGames_Together.Cocos;
using AllGames_Together.Constants;
using AllGames_Together.Helpers;
using AllGames_Together.Interfaces;
using AllGames_Together.Models;
using AllGames_Together.ViewModels;
using AllGamesLib;
using AllGamesLib.Enums;
using AllGamesLib.Interfaces;
using CocosSharp;
using Plugin.Vibrate;

namespace MillTogether
{
    public class CocosPageModel : BaseViewModel, IGameActivty
    {
        #region Bindables
        private ICommand _homeCommand;
        private ICommand _settingsCommand;
        private ICommand _evenCommand;
        private ICommand _redoCommand;
        private ICommand _historyCommand;
        private Xamarin.Forms.ImageSource _evenImage;
        private Xamarin.Forms.ImageSource _chatImage;
        private Game _currentGame;

        /// <summary>
        /// Setting the same game again raises no notification. This setter does not move the game's
        /// PropertyChanged handler; Init and SetNewGame subscribe it themselves.
        /// </summary>
        public Game CurrentGame
        {
            get { return _currentGame; }
            set
            {
                if (Equals(value, _currentGame)) return;
                _currentGame = value;
                OnPropertyChanged();
            }
        }

        public ICommand HistoryCommand
        {
            get { return _historyCommand; }
            set
            {
                if (Equals(value, _historyCommand)) return;
                _historyCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand HomeCommand
        {
            get { return _homeCommand; }
            set
            {
                if (Equals(value, _homeCommand)) return;
                _homeCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand SettingsCommand
        {
            get { return _settingsCommand; }
            set
            {
                if (Equals(value, _settingsCommand)) return;
                _settingsCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand EvenCommand
        {
            get { return _evenCommand; }
            set
            {
                if (Equals(value, _evenCommand)) return;
                _evenCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Its backing field is declared further down among the visibility fields, as are those of
        /// BackCommand and ConfirmCommand.
        /// </summary>
        public ICommand GiveUpCommand
        {
            get { return _giveUpCommand; }
            set
            {
                if (Equals(value, _giveUpCommand)) return;
                _giveUpCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand RedoCommand
        {
            get { return _redoCommand; }
            set
            {
                if (Equals(value, _redoCommand)) return;
                _redoCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand BackCommand
        {
            get { return _backCommand; }
            set
            {
                if (Equals(value, _backCommand)) return;
                _backCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand ConfirmCommand
        {
            get { return _confirmCommand; }
            set
            {
                if (Equals(value, _confirmCommand)) return;
                _confirmCommand = value;
                OnPropertyChanged();
            }
        }

        public Xamarin.Forms.ImageSource EvenImage
        {
            get { return _evenImage; }
            set
            {
                if (Equals(value, _evenImage)) return;
                _evenImage = value;
                OnPropertyChanged();
            }
        }

        public Xamarin.Forms.ImageSource ChatImage
        {
            get { return _chatImage; }
            set
            {
                if (Equals(value, _chatImage)) return;
                _chatImage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// SetBar recomputes this flag and the other visibility flags below, except IsVisible, so a
        /// value set directly lasts only until the next SetBar call.
        /// </summary>
        private bool _historyVisible;

        public bool HistoryVisible
        {
            get { return _historyVisible; }
            set
            {
                if (value == _historyVisible) return;
                _historyVisible = value;
                OnPropertyChanged();
            }
        }

        private bool _evenVisible;

        public bool EvenVisible
        {
            get { return _evenVisible; }
            set
            {
                if (value == _evenVisible) return;
                _evenVisible = value;
                OnPropertyChanged();
            }
        }

        private bool _giveUpVisible;

        public bool GiveUpVisible
        {
            get { return _giveUpVisible; }
            set
            {
                if (value == _giveUpVisible) return;
                _giveUpVisible = value;
                OnPropertyChanged();
            }
        }

        private bool _confirmVisible;
        private bool _redoVisible;
        private string _instruction;
        private ICommand _confirmCommand;

        public bool ConfirmVisible
        {
            get { return _confirmVisible; }
            set
            {
                if (value == _confirmVisible) return;
                _confirmVisible = value;
                OnPropertyChanged();
            }
        }

        public bool RedoVisible
        {
            get { return _redoVisible; }
            set
            {
                if (value == _redoVisible) return;
                _redoVisible = value;
                OnPropertyChanged();
            }
        }

        private bool _backVisible;
        private ICommand _backCommand;
        private ICommand _giveUpCommand;
        /// <summary>
        /// Set true when the page appears and false when it disappears.
        /// </summary>
        private bool _isVisible;

        public bool BackVisible
        {
            get { return _backVisible; }
            set
            {
                if (value == _backVisible) return;
                _backVisible = value;
                OnPropertyChanged();
            }
        }

        public string Instruction
        {
            get { return _instruction; }
            set
            {
                if (value == _instruction) return;
                _instruction = value;
                OnPropertyChanged();
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (value == _isVisible) return;
                _isVisible = value;
                OnPropertyChanged();
            }
        }
        #endregion
        /// <summary>
        /// Fetched from the dependency service on the first appearance and then reused; it keeps
        /// the screen awake while the page is visible.
        /// </summary>
        private IDisplayService _displayService;

        /// <summary>
        /// Must run before the page appears. SetBar, which is reached through RefreshStatusText,
        /// reads CurrentGame's turns, so the game is assigned first and must not be null. The
        /// commands stay null until this runs.
        /// </summary>
        public void Init(Game game, Xamarin.Forms.Page page)
        {
            this.Navigation = page.Navigation;

            Xamarin.Forms.NavigationPage.SetHasNavigationBar(page, false);

            CurrentGame = game;

            // RefreshStatusText already calls SetBar, so the flags are computed twice here. Both
            // calls see no scene yet, so the scene-driven buttons start hidden.
            RefreshStatusText(AppResources.Loading_game__);

            SetBar();

            HomeCommand = new Xamarin.Forms.Command(GoHome);
            SettingsCommand = new Xamarin.Forms.Command(ShowSettings);
            EvenCommand = new Xamarin.Forms.Command(EvenClicked);
            GiveUpCommand = new Xamarin.Forms.Command(GiveUp);
            RedoCommand = new Xamarin.Forms.Command(RedoTurn);
            BackCommand = new Xamarin.Forms.Command(UndoTurn);
            ConfirmCommand = new Xamarin.Forms.Command(Confirm);
            HistoryCommand = new Xamarin.Forms.Command(OpenHistory);

            // Only changes to the game's Messages property recompute the bar; see
            // CurrentGameOnPropertyChanged.
            CurrentGame.PropertyChanged += CurrentGameOnPropertyChanged;

            // Only registers CocosViewCreated; the scene is built once the view invokes
            // CocosViewCreatedEvent.
            InitCocos(game);
        }

        /// <summary>
        /// Subclasses supply the entries through GetHistoryItems; with the default null, no sheet
        /// is shown. The chosen text is mapped back to its position, so duplicate entries resolve
        /// to the first match.
        /// </summary>
        private async void OpenHistory()
        {
            List<string> items = GetHistoryItems;
            if (items != null)
            {
                string result = await Acr.UserDialogs.UserDialogs.Instance.ActionSheetAsync(AppResources.Game_History,
                    AppResources.Cancel, null, null, items.ToArray());
                OnHistoryItemSelected(items.IndexOf(result), result, items);
            }
        }

        /// <summary>
        /// Read again on each open because it is a getter; return null to show no history sheet.
        /// </summary>
        protected virtual List<string> GetHistoryItems => null;

        /// <summary>
        /// Does nothing by default. Overrides receive index -1 when the result is not one of the
        /// items.
        /// </summary>
        protected virtual void OnHistoryItemSelected(int index, string content, List<string> items)
        {
            
        }

        /// <summary>
        /// The display service is fetched once and reused, the screen is kept awake, and then the
        /// scene is resumed.
        /// </summary>
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            this.IsVisible = true;
            if (this._displayService == null)
            {
                _displayService = Xamarin.Forms.DependencyService.Get<IDisplayService>();
            }
            // Paired with ReleaseAwake in ViewIsDisappearing, which uses ?. because the service is
            // only fetched here.
            this._displayService.RequestAwake();
            CocosAppearing(sender, e);
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            this.IsVisible = false;
            this._displayService?.ReleaseAwake();
            CocosDisappearing(sender, e);
        }

        /// <summary>
        /// Any other property change on the game leaves the bar as it is.
        /// </summary>
        private void CurrentGameOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Messages")
            {
                SetBar();
            }
        }

        /// <summary>
        /// All work is posted to the main thread because this can be called from other threads and
        /// it touches bindings and the scene. The handler moves from the previous game to the new
        /// one, so only the current game updates the bar.
        /// </summary>
        internal void SetNewGame(Game game)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // For the same game, only the redraw, the notifications and SetBar below run; the
                // status bar colour is set directly only when the game changes.
                if (CurrentGame != game)
                {
                    CurrentGame.PropertyChanged -= CurrentGameOnPropertyChanged;
                    CurrentGame = game;
                    CurrentGame.PropertyChanged += CurrentGameOnPropertyChanged;
                    Xamarin.Forms.DependencyService.Get<ISetStatusBarColor>().SetColor(CurrentGame.StatusBarColor);
                }
                RefreshGame(game, true);
                // These are raised even for the same instance, so bindings to the colours re-read
                // them whether or not the game instance changed.
                CurrentGame.OnPropertyChanged(nameof(Game.StatusBarColor));
                CurrentGame.OnPropertyChanged("ActionColor");
                CurrentGame.OnPropertyChanged("BoardColor");
                SetBar();
            });
        }

        /// <summary>
        /// Returns null while no game is set.
        /// </summary>
        public override string GetStatusBarColor()
        {
            return CurrentGame?.StatusBarColor;
        }

        /// <summary>
        /// Only the player owning the last turn may give up, except in the local game. Nothing
        /// is asked once the turn is finished or the game is no longer ongoing.
        /// </summary>
        private async void GiveUp()
        {
            Turn lastTurn = CurrentGame.LastTurn;
            if (CurrentGame.MultiplayerVariant == MultiplayerVariant.MultiLocal || lastTurn.IsUser)
            {
                if (lastTurn.Status != TurnStatus.Finished && CurrentGame.Status == GameStatus.MyTurn)
                {
                    if (await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(AppResources.Do_you_want_to_give_up_))
                    {
                        // The give-up is recorded on the last turn. SetNewGame gets the same game,
                        // so it only queues an animated redraw, the colour notifications and a
                        // SetBar.
                        lastTurn.SpecialTurn = SpecialTurn.GiveUp;
                        SetNewGame(CurrentGame);
                        // SetNewGame's work is only posted, so this save step and the SetBar below
                        // may run before that posted work.
                        await TrySafeGame();
                        SetBar();
                    }
                }
            }
        }


        /// <summary>
        /// Handles the draw button in three cases. If the other user offered a draw in any turn, it
        /// asks to accept; if no turn holds an offer at all, it asks to offer one; if only this
        /// user's own offer exists, the click does nothing. The choice is stored on the last turn,
        /// and the toast tells the user it goes out with their next turn. Unlike GiveUp, this does
        /// not check the game status; SetBar shows the button only on MyTurn.
        /// </summary>
        private async void EvenClicked()
        {
            Turn lastTurn = CurrentGame.LastTurn;
            if (CurrentGame.MultiplayerVariant == MultiplayerVariant.MultiLocal || lastTurn.IsUser)
            {
                if (lastTurn.Status != TurnStatus.Finished)
                {
                    // An offer in any turn by the other user counts, however many rounds ago it
                    // was made.
                    if (CurrentGame.Turns.Any(t => t.SpecialTurn == SpecialTurn.OfferEven
                                                   && t.UserId != lastTurn.UserId))
                    {
                        // The opponent is the first player whose id differs from the last turn's
                        // user; First throws if there is no such player.
                        string opponent = CurrentGame.Players.First(p => p.UserId != lastTurn.UserId).Username;
                        if (await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(
                                string.Format(AppResources.Do_you_want_to_accept_the_offer_to_a_draw_from___0___,
                                    opponent)))
                        {
                            // The assignment replaces any special marker already on this turn.
                            lastTurn.SpecialTurn = SpecialTurn.AcceptEven;
                            Helper.ShowToast(
                                AppResources.The_acceptance_will_be_send_in_your_next_turn_);
                            SetBar();
                        }
                    }
                    else if (CurrentGame.Turns.All(t => t.SpecialTurn != SpecialTurn.OfferEven))
                    {
                        string opponent = CurrentGame.Players.First(p => p.UserId != lastTurn.UserId).Username;
                        if (
                            await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(
                                string.Format(AppResources.Do_you_want_to_offer_a_draw_in_this_match_to___0___,
                                    opponent)))
                        {
                            lastTurn.SpecialTurn = SpecialTurn.OfferEven;
                            Helper.ShowToast(AppResources.The_offer_will_be_send_in_your_next_turn_);
                            SetBar();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each entry names the action that flips the current setting: with sound on, the sheet
        /// offers Disable_sound, and choosing it sets Sound to false. At most one comparison below
        /// matches for the three labels shown; any other result changes nothing.
        /// </summary>
        private async void ShowSettings()
        {
            string autoConfirm = User.AutoConfirm ? AppResources.Disable_Auto_Confirm : AppResources.Enable_Auto_Confirm;
            string sound = User.Sound ? AppResources.Disable_sound : AppResources.Enable_Sound;
            string vibrate = User.Vibrate ? AppResources.Disable_vibration : AppResources.Enable_vibration;
            string result = await Acr.UserDialogs.UserDialogs.Instance.ActionSheetAsync(AppResources.Settings,
                AppResources.Cancel, null, null, autoConfirm, sound, vibrate);
            if (result == AppResources.Disable_Auto_Confirm)
            {
                User.AutoConfirm = false;
            }
            if (result == AppResources.Enable_Auto_Confirm)
            {
                User.AutoConfirm = true;
            }
            if (result == AppResources.Disable_sound)
            {
                User.Sound = false;
            }
            if (result == AppResources.Enable_Sound)
            {
                User.Sound = true;
            }
            if (result == AppResources.Disable_vibration)
            {
                User.Vibrate = false;
            }
            if (result == AppResources.Enable_vibration)
            {
                User.Vibrate = true;
            }
        }

        /// <summary>
        /// Returns to the root of the navigation stack that Init took from the page.
        /// </summary>
        private async void GoHome()
        {
            await Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Example: with MinimumRoundsForEven 10, twelve turns and status MyTurn, the draw and
        /// give-up buttons show, using handshake2.png if any turn has offered or accepted a draw.
        /// With nine turns, or on the opponent's move, both are hidden.
        /// </summary>
        protected void SetBar()
        {
            if (CurrentGame.Turns.Count >= CurrentGame.MinimumRoundsForEven && CurrentGame.Status == GameStatus.MyTurn)
            {
                EvenImage = CurrentGame.Turns.Any(g => g.SpecialTurn == SpecialTurn.OfferEven || g.SpecialTurn == SpecialTurn.AcceptEven)
                            ? Xamarin.Forms.ImageSource.FromFile("handshake2.png")
                            : Xamarin.Forms.ImageSource.FromFile("handshake.png");
                EvenVisible = true;
                GiveUpVisible = true;
            }
            else
            {
                GiveUpVisible = false;
                EvenVisible = false;
            }
            // Back shows if the scene can revert its pending move or if, in the local game, a
            // whole round can be undone.
            BackVisible = IsUndoVisible || IsUndoFullVisible;
            // Example: a game that supports redo shows the button on MyTurn once it has two turns;
            // with one turn it stays hidden.
            RedoVisible = CurrentGame.SupportsRedo && CurrentGame.Turns.Count > 1 && CurrentGame.Status == GameStatus.MyTurn;
            ConfirmVisible = IsConfirmVisible;
            // History stays off unless a subclass overrides IsHistoryVisible along with
            // GetHistoryItems, which fills the sheet.
            HistoryVisible = IsHistoryVisible;
        }

        protected virtual bool IsHistoryVisible => false;

        /// <summary>
        /// In the local game, a whole round can be undone as long as any turn is finished and
        /// the game is not over.
        /// </summary>
        protected virtual bool IsUndoFullVisible 
        {
            get
            {
                if (CurrentGame != null && CurrentGame.Status != GameStatus.Ended &&
                CurrentGame.MultiplayerVariant == MultiplayerVariant.MultiLocal)
                {
                    return CurrentGame.Turns.Any(t => t.Status == TurnStatus.Finished);
                }
                return false;
            }
        }

        /// <summary>
        /// Removes the last two turns and then creates a fresh one. A list that holds only its one
        /// finished turn loses just that turn.
        /// </summary>
        protected void UndoFullTurn()
        {
            // The guard proves that at least one finished turn exists, so the first RemoveAt
            // always has an item. Example: five turns become three before PrepareNewTurn runs.
            if (IsUndoFullVisible)
            {
                CurrentGame.Turns.RemoveAt(CurrentGame.Turns.Count - 1);
                if (CurrentGame.Turns.Count > 0)
                    CurrentGame.Turns.RemoveAt(CurrentGame.Turns.Count - 1);
                CurrentGame.PrepareNewTurn();
                // Redrawn with animation; UndoTurn recomputes the bar after this returns.
                RefreshGame(CurrentGame, true);
            }
        }

        /// <summary>
        /// SetBar resets ConfirmVisible from the scene's Unconfirmed flag, so the scroll happens
        /// only when the scene reports an unconfirmed move, whatever show was.
        /// </summary>
        public void ShowConfirmButton(bool show)
        {
            ConfirmVisible = show;
            SetBar();
            if (ConfirmVisible)
            {
                ScrollToConfirm();
            }
        }

        public void Back()
        {
        }

        /// <summary>
        /// Each status update also recomputes the bar, so the scene-driven flags are refreshed
        /// along with the text.
        /// </summary>
        public void RefreshStatusText(string text)
        {
            Instruction = text;
            SetBar();
        }

        /// <summary>
        /// The status bar colour and colour notifications are posted to the main thread without
        /// waiting for them. Only the local game redraws the board here, without animation.
        /// </summary>
        public async Task TrySafeGame()
        {
            // The method contains no await, so it runs through synchronously and returns a
            // completed task; the block below only queues its work.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                Xamarin.Forms.DependencyService.Get<ISetStatusBarColor>().SetColor(GetStatusBarColor());
                CurrentGame.OnPropertyChanged(nameof(Game.StatusBarColor));
                CurrentGame.OnPropertyChanged("ActionColor");
                CurrentGame.OnPropertyChanged("BoardColor");
            });
            
            // Online games are not redrawn here.
            if (CurrentGame.MultiplayerVariant == MultiplayerVariant.MultiLocal)
            {
                RefreshGame(CurrentGame, false);
            }
        }

        public void Message(string message)
        {
            Helper.ShowToast(message);
        }

        public void Vibrate()
        {
            CrossVibrate.Current.Vibration();
        }

        /// <summary>
        /// Null until CocosViewCreated builds the scene; the appearing and disappearing handlers
        /// and the undo, redo and redraw paths check it.
        /// </summary>
        private OneScene Scene { get; set; }
        private System.EventHandler<EventArgs> _cocosViewCreatedEvent;

        /// <summary>
        /// A delegate held as a bindable property rather than an event. += reads it, combines the
        /// handler and writes the result back through the setter, which raises PropertyChanged for
        /// it.
        /// </summary>
        public System.EventHandler<EventArgs> CocosViewCreatedEvent
        {
            get { return _cocosViewCreatedEvent; }
            set
            {
                if (Equals(value, _cocosViewCreatedEvent)) return;
                _cocosViewCreatedEvent = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Sent with this model as the sender, so subscribers registered for this sender type and
        /// GlobalMessaging.Scroll receive it.
        /// </summary>
        protected void ScrollToConfirm()
        {
            Xamarin.Forms.MessagingCenter.Send(this, GlobalMessaging.Scroll);
        }

        /// <summary>
        /// Adds CocosViewCreated to the delegate, which the view invokes once it has been created.
        /// </summary>
        public void InitCocos(object initData)
        {
            CocosViewCreatedEvent += CocosViewCreated;
        }

        private void CocosAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            DebugHelper.Log("Cocos appeared");
            // Null before the view has built the scene, in which case there is nothing to resume.
            Scene?.ResumeGame();
        }

        private void CocosDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            DebugHelper.Log("Cocos disappeared");
            // Pauses the scene while the page is hidden; it resumes on the next appearance.
            Scene?.PauseGame();
        }

        /// <summary>
        /// Only a CCGameView sender builds a scene. The game is cast to CocosGame, which throws if
        /// CurrentGame is not one. Design sizes are truncated to whole units, so a width of 1080.6
        /// becomes 1080, and ShowAll keeps the whole design area visible. A repeat call replaces
        /// Scene with a new scene.
        /// </summary>
        private void CocosViewCreated(object sender, EventArgs e)
        {
            CCGameView view = sender as CCGameView;
            if (view != null)
            {
                CocosGame game = (CocosGame)CurrentGame;
                view.ContentManager.RootDirectory = "Content";
                view.DesignResolution = new CCSizeI((int)game.DesignResolution.Width, (int)game.DesignResolution.Height);
                view.ResolutionPolicy = CCViewResolutionPolicy.ShowAll;
                var scene = new OneScene(view, game, this);
                Scene = scene;
                view.RunWithScene(scene);
            }
        }

        /// <summary>
        /// Confirm uses the scene without a null check, so it relies on its button staying hidden
        /// until the scene exists. The redo button shows from the game alone, so redo waits for
        /// the scene.
        /// </summary>
        protected async void Confirm()
        {
            await Scene.Confirm();
        }

        protected async void RedoTurn()
        {
            if (Scene != null)
                await Scene.Redo();
        }

        /// <summary>
        /// A pending move in the scene is reverted first; only when the scene has nothing to revert
        /// does the local game undo a whole round. IsUndoVisible requires Scene to be set, so Scene
        /// exists when Back is called. SetBar runs after the awaited revert.
        /// </summary>
        protected async void UndoTurn()
        {
            if (IsUndoVisible)
            {
                await Scene.Back();
            }
            else if (IsUndoFullVisible)
            {
                UndoFullTurn();
            }
            SetBar();
        }

        /// <summary>
        /// False before the scene exists, which hides Back unless a full-round undo applies.
        /// </summary>
        protected bool IsUndoVisible => Scene != null && Scene.RevertVisible;

        /// <summary>
        /// Drives ConfirmVisible through SetBar; false before the scene exists.
        /// </summary>
        protected bool IsConfirmVisible => Scene != null && Scene.Unconfirmed;

        /// <summary>
        /// The redraw is posted to the main thread and its completion is not awaited, so callers
        /// continue before the scene has refreshed. Before the view has created the scene there is
        /// nothing to redraw: the scene draws the current game when it is created.
        /// </summary>
        protected async void RefreshGame(Game game, bool animate)
        {
            // SetNewGame and UndoFullTurn pass animate true, and TrySafeGame passes false. The
            // cast to CocosGame happens inside the posted work, so a game of another type fails
            // there rather than in the caller.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                if (Scene != null)
                    await Scene.Refresh((CocosGame) game, animate);
            });
        }
    }
}
