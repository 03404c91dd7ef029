/*
 * Drives the start screen for the Mill game: it exposes the title, description and image, plus
 * commands bound to the page. Starting a new game clears the user's local and overall game lists,
 * builds a two-player local game and pushes a Cocos page for it. Continuing pushes the same kind
 * of page for the last unfinished local game. Both commands first check that the user has a
 * username and an id. CanContinueGame is re-raised when the local list changes and each time the
 * view appears.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using AllGames_Together.Helpers;
using AllGames_Together.Models;
using AllGames_Together.Pages;
using AllGames_Together.ViewModels;
using AllGamesLib.Enums;
using AllGamesLib.Extensions;
using Xamarin.Forms;

namespace MillTogether
{
    public class MainPageModel : BaseViewModel
    {

        public string DisplayName => AllGamesLib.AppResources.Mill;
        public string Description => AllGamesLib.AppResources.MillDescription;
      

        public string Image => "mill.png";
        private ICommand _startNewGame;
        private ICommand _visitStore;
        
        private ICommand _continueGame;
        private GridLength _promoHeight = GridLength.Auto;

        public ICommand StartNewGame
        {
            get => _startNewGame;
            set
            {
                // Equals skips the change notification when the same command is assigned again.
                if (Equals(value, _startNewGame)) return;
                _startNewGame = value;
                OnPropertyChanged();
            }
        }

  


        public MainPageModel()
        {

            // This subscription keeps the CanContinueGame binding current when games are added or
            // the list is cleared.
            User.LocalGames.CollectionChanged += LocalGamesOnCollectionChanged;
            StartNewGame = new Command(StartGame);
            ContinueGame = new Command(Continue);
            VisitStore = new Command(Visit);
        }

        private void Visit()
        {
            // Windows and WinPhone are matched by string; any other platform opens nothing.
            switch (Device.RuntimePlatform)
            {
                case "Windows":
                case "WinPhone":
                    Device.OpenUri(new Uri("https://www.microsoft.com/store/apps/YOUR_STORE_APP_ID"));
                    break;
                case Device.Android:
                    Device.OpenUri(new Uri("https://play.google.com/store/apps/details?id=YOUR_ANDROID_PACKAGE_ID"));
                    break;
                case Device.iOS:
                    Device.OpenUri(new Uri("https://itunes.apple.com/app/YOUR_APPLE_APP_ID"));
                    break;

            }
        }
        public override string GetStatusBarColor()
        {
            return "#00304a";
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // CanContinueGame is computed, so it is re-announced here because a game's status may
            // have changed while another page was showing.
            OnPropertyChanged("CanContinueGame");
        }

        private async void Continue()
        {

            if (CheckIfReadyToPlay())
            {
                // The last unfinished game in list order is resumed; if every game has Ended,
                // nothing happens.
                var lastGame = User.LocalGames.LastOrDefault(g => g.Status != GameStatus.Ended);
                if (lastGame != null)
                {
                    var model = new CocosPageModel();
                    var page = new CocosPage();
                    // Init receives the page before it becomes the binding context; then the page
                    // is pushed onto the navigation stack.
                    model.Init(lastGame, page);
                    page.BindingContext = model;
                    await Navigation.PushAsync(page);
                }
            }

        }
        private async void StartGame()
        {
            if (CheckIfReadyToPlay())
            {

                // Clearing both lists first means a new game discards any unfinished one, and the
                // Clear raises CollectionChanged, which refreshes CanContinueGame.
                User.LocalGames.Clear();
                User.AllGames.Clear();
                var game = Game.NewGameFromType(GameType.Mill);
                game.MultiplayerVariant = MultiplayerVariant.MultiLocal;
                game.Players.Add(Player.FromUser());
                game.Players.Add(Player.GetPlayer2());
                game.TotalPlayers = 2;
                // PrepareNewTurn is called only after both players and TotalPlayers are set.
                game.PrepareNewTurn();
                User.LocalGames.Add(game);
                // AddSorted places the game by that list's ordering, while LocalGames gets a plain
                // Add at the end.
                User.AllGames.AddSorted(game);
                var model = new CocosPageModel();
                var page = new CocosPage();
                model.Init(game, page);
                page.BindingContext = model;
                await Navigation.PushAsync(page);
                


            }

        }

        private void LocalGamesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            OnPropertyChanged("CanContinueGame");
        }

        private bool CheckIfReadyToPlay()
        {

            // A null or empty Username or Id blocks both commands, shows the toast for 4000 ms and
            // makes the caller do nothing further.
            if (string.IsNullOrEmpty(User.Username) || string.IsNullOrEmpty(User.Id))
            {

                Helper.ShowToast(AllGamesLib.AppResources.Can_t_start_game_right_now__please_wait_until_the_app_has_initialized_and_try_again_, 4000);
                return false;
            }
            return true;
        }


        /// <summary>
        /// True when at least one local game has not Ended; false for an empty list.
        /// </summary>
        public bool CanContinueGame => User.LocalGames.Any(g => g.Status != GameStatus.Ended);
        

        public ICommand ContinueGame
        {
            get => _continueGame;
            set
            {
                if (Equals(value, _continueGame)) return;
                _continueGame = value;
                OnPropertyChanged();
            }
        }

        public ICommand VisitStore
        {
            get => _visitStore;
            set
            {
                if (Equals(value, _visitStore)) return;
                _visitStore = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// PromoHeight starts as GridLength.Auto, so the row sizes to its content until another
        /// value is assigned.
        /// </summary>
        public GridLength PromoHeight
        {
            get => _promoHeight;
            set
            {
                if (Equals(value, _promoHeight)) return;
                _promoHeight = value;
                OnPropertyChanged();
            }
        }
    }
}
