/*
 * BaseViewModel is the shared base for view models: it raises property changes and keeps the
 * navigation handed to Init. Pages forward their appearing and disappearing through SendAppearing
 * and SendDisappearing into overridable hooks. On appearing, it colors the status bar.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;
using AllGamesLib.Interfaces;
using AllGames_Together.Models;
using Xamarin.Forms;

namespace AllGames_Together.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Reads User.Current on every access, so it always reflects the current user.
        /// </summary>
        public User User => Models.User.Current;

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Overrides should call base, or Navigation stays null.
        /// </summary>
        public virtual void Init(INavigation navigation, object obj)
        {
            Navigation = navigation;
        }

        protected INavigation Navigation { get; set; }

        public void SendAppearing()
        {
            ViewIsAppearing(this, System.EventArgs.Empty);
        }


        public void SendDisappearing()
        {
            ViewIsDisappearing(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Overrides that skip the base call also skip setting the status bar color.
        /// </summary>
        protected virtual void ViewIsAppearing(object sender, System.EventArgs e)
        {
            DependencyService.Get<ISetStatusBarColor>().SetColor(GetStatusBarColor());
        }

        protected virtual void ViewIsDisappearing(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Subclasses return a color string; the default null is passed unchanged to the platform
        /// service.
        /// </summary>
        public virtual string GetStatusBarColor()
        {
            return null;
        }
    }
}
