/*
 * Scrolls the page's top scroll view to bring the confirm button into view whenever any
 * CocosPageModel publishes the scroll message, and relays page appearing and disappearing to the
 * bound view model.
 */
using System;
using MillTogether;

using Xamarin.Forms;
using AllGames_Together.Constants;
using AllGames_Together.Helpers;

using AllGames_Together.ViewModels;

namespace AllGames_Together.Pages
{
    public partial class CocosPage : ContentPage
    {
        public CocosPage()
        {   
            InitializeComponent();


            // Any CocosPageModel sending GlobalMessaging.Scroll triggers this.
            MessagingCenter.Subscribe<CocosPageModel>(this, GlobalMessaging.Scroll, model =>
            {
                // The scroll work is queued on the UI thread, since the message may arrive from
                // another thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Helper.Wait(200);

                    // Scrolls only when content overflows horizontally, e.g. a view 320 wide
                    // holding content 500 wide.
                    if (TopScrollView.Width < TopScrollView.Content.Width)
                    {
                        await TopScrollView.ScrollToAsync(ConfirmButton, ScrollToPosition.MakeVisible, true);
                    }
                });
            }, null);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as BaseViewModel)?.SendAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as BaseViewModel)?.SendDisappearing();
        }
    }
}
