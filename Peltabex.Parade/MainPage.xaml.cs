/*
 * Main menu page: after building its XAML controls it sets a green background and title, makes the
 * sponsor image open a web address in the device browser when tapped, and gives each button
 * handler the job of pushing its own section page onto the navigation stack.
 */
using System;
using Xamarin.Forms;

namespace Peltabex.Parade
{
	public partial class MainPage : ContentPage
	{
		public MainPage()
		{
            // InitializeComponent must run first, because it creates imgAppSponsor, which the
            // constructor uses below.
            InitializeComponent();
            this.BackgroundColor = Color.FromHex("#006600");
            this.Title = "Peltabex Parade";

            imgAppSponsor.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Device.OpenUri(new System.Uri("http://app-sponsor.example")))
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Event handlers must return void, hence async void. Each click builds a new page
        /// instance, so no page state is kept between visits.
        /// </summary>
        async void OnMapsClick(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new MapPage());
        }

        async void OnLineupClick(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new LineUpPage());
        }

        async void OnPeopleClick(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new PeoplePage());
        }

        async void OnInfoClick(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new InfoPage());
        }

        async void OnEventsClick(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new EventsMasterPage());
        }

        async void OnSponsorsClick(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new SponsorMasterPage());
        }
    }
}
