/*
 * Code-behind page that sets the view model's PromoHeight to zero when the page is wider than tall
 * and to Auto otherwise, and forwards appearing and disappearing to its view model.
 */
using System;
using AllGames_Together.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MillTogether {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage {
        public MainPage()
        {
            InitializeComponent();

            this.SizeChanged += OnSizeChanged;
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            var model = BindingContext as MainPageModel;
            // Sizes must be positive before the ratio counts, so an unsized page gets Auto; e.g.
            // 800 by 480 gives 1.67, so zero, while 480 by 800 gives Auto.
            if (model != null && Height > 0 && Width > 0 && (Width / Height > 1))
                model.PromoHeight = new GridLength(0);
            else if (model != null)
                model.PromoHeight = GridLength.Auto;
        }

        protected override void OnAppearing()
        {
            // Nothing is sent when BindingContext is not a BaseViewModel.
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
