/*
 * A green menu page titled "More" whose handlers move around the app. One handler pops back to the
 * root page, and each of the others pushes a newly created page onto this page's navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Peltabex.Parade
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlyoutPage : ContentPage
    {
        public FlyoutPage()
        {
            InitializeComponent();

            // This is set after InitializeComponent, so this color replaces any background the
            // markup assigns.
            this.BackgroundColor = Color.FromHex("#006600");

            Title = "More";
        }

		async void OnHomeClick(object sender, EventArgs e)
		{
			// This removes every page above the root from the navigation stack.
			await Navigation.PopToRootAsync();
		}

		async void OnMapsClick(object sender, EventArgs e)
		{
			// A new page is built on every call, so repeated taps stack separate copies.
			await Navigation.PushAsync(new MapPage());
		}

		async void OnLineupClick(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new LineUpPage());
		}

		async void OnInfoClick(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new InfoPage());
		}

		async void OnEventsClick(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new EventsMasterPage());
        }

		async void OnDealsClick(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new DealMasterPage());
        }

		async void OnSponsorsClick(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SponsorMasterPage());
        }

		async void OnPeopleClick(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PeoplePage());
        }
    }
}
