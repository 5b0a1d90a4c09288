/*
 * Builds a green home menu in which each button handler pushes a newly created destination page
 * onto the navigation stack, and tapping the sponsor image opens an external web address.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Peltabex.Parade
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageVertical : ContentPage
    {
        public MainPageVertical()
        {
            // InitializeComponent must run first so that imgAppSponsor exists before a recognizer
            // is attached to it.
            InitializeComponent();
            BackgroundColor = Color.FromHex("#006600");
            Title = "Peltabex Parade";

			imgAppSponsor.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(() => Device.OpenUri(new Uri("http://app-sponsor.example")))
			});

        }

	    /// <summary>
	    /// A new page is built on every tap, so no page state carries over between visits.
	    /// </summary>
	    async void OnMapsClick (object sender, EventArgs e)
	    {                        
			await Navigation.PushAsync(new MapPage());
		}

		async void OnLineupClick(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new LineUpPage());
		}

		async void OnPeopleClick(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new PeoplePage());
		}

		async void OnInfoClick(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new InfoPage());
		}

		async void OnEventsClick(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new EventsMasterPage());
		}

		async void OnSponsorsClick(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new SponsorMasterPage());
		}
    }
}
