/*
 * Shows a green splash page, waits three seconds on appearing if flagged, then makes a carousel
 * inside a navigation page the app's root.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Peltabex.Parade
{
    public partial class SplashPage : ContentPage
    {
        /// <summary>
        /// When false, the page switches away immediately on appearing.
        /// </summary>
        bool mShouldDelayForSplash = true;
        public SplashPage()
        {
            InitializeComponent();
            BackgroundColor = Color.FromHex("#006600");
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if(mShouldDelayForSplash)
                await Task.Delay(TimeSpan.FromSeconds(3)); // 3 seconds of splash
            // Replacing the root page leaves no way back to the splash.
            Application.Current.MainPage = new NavigationPage(new MainPageCarousel())
            {
                BarTextColor = Color.White,
            };
        }
    }
}
