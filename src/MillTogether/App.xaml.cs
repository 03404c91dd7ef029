/*
 * Builds the app's root navigation stack around a main page and its model, then on start applies
 * the device culture, fills in missing user identity fields, and merges locally stored games into
 * the user's full game list. The constructor wires the page and model, and OnStart runs after
 * that.
 */
using System;

using Xamarin.Forms;

using Xamarin.Forms.Xaml;
using AllGames_Together.Interfaces;

using System.Linq;
using AllGames_Together.Models;
using AllGamesLib.Extensions;

namespace MillTogether
{
    public partial class App : Application
	{
		public App()
		{
			InitializeComponent();
            var mainPage = new MainPage();
            var mainPageModel = new MainPageModel();
            // The model gets the page's navigation before it becomes the binding context.
            mainPageModel.Init(mainPage.Navigation, null);
            mainPage.BindingContext = mainPageModel;

            var mainNavigationPage = new NavigationPage(mainPage)
            {
                Title = AllGamesLib.AppResources.Mill,
                BarTextColor = Color.White
            };

            // Only the main page hides the bar, so pages pushed later show the title with white
            // text.
            NavigationPage.SetHasNavigationBar(mainPage, false);

            MainPage = mainNavigationPage;
        }

		protected override void OnStart()
		{
			// The one culture value feeds both resource lookup and the platform locale.
			var ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
			AllGamesLib.AppResources.Culture = ci;
			DependencyService.Get<ILocalize>().SetLocale(ci);

            if (string.IsNullOrEmpty(User.Current.UniqueAccountIdentifier))
            {
                // A missing account identifier becomes the all-zero GUID, but a missing Id below
                // gets a fresh GUID in "N" form, which is 32 hex digits without hyphens.
                User.Current.UniqueAccountIdentifier = Guid.Empty.ToString();
            }
            if (string.IsNullOrEmpty(User.Current.Username))
            {
                User.Current.Username = AllGamesLib.AppResources.Player_1;
            }
            if (string.IsNullOrEmpty(User.Current.Id))
            {
                User.Current.Id = System.Guid.NewGuid().ToString("N");
            }

            // LocalGames is copied first, and a game is added only when no entry in AllGames
            // shares its Id, so starting again adds no duplicates.
            var localGames = User.Current.LocalGames.ToArray();
            for (int i = 0; i < localGames.Length; ++i)
            {
                var localGame = localGames[i];
                if (User.Current.AllGames.All((a) => a.Id != localGame.Id))
                    User.Current.AllGames.AddSorted(localGame, false);
            }

            // The version is recorded only after the defaults and the merge.
            User.Current.AppVersion = User.CurrentAppVersion;
        }

		protected override void OnSleep()
		{
		}

		protected override void OnResume()
		{
		}
	}
}
