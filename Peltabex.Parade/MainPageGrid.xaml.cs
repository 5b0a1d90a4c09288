/*
 * Sets up the main menu page: colour, title, and a tap on the sponsor image that opens an external
 * link. Each button handler pushes a new page onto the navigation stack. Every time the page
 * appears, a background task asks the app's managers for sponsor, people, contest, pin, marker,
 * feed and calendar data.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Peltabex.Parade
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPageGrid : ContentPage
	{		
		public MainPageGrid()
		{
			// This must run first, because it creates the XAML-named elements such as
			// imgAppSponsor that are used below.
			InitializeComponent();

			BackgroundColor = Color.FromHex("#006600");
			Title = "Peltabex Parade";

			var tapGestureRecognizer = new TapGestureRecognizer();

			tapGestureRecognizer.Command = new Command(
				() =>
					{
						Device.OpenUri(new Uri("http://sponsor.example"));
					}
					);
			imgAppSponsor.GestureRecognizers.Add(tapGestureRecognizer);
		}

		protected override void OnAppearing()
		{
			// The task is created unstarted and only started after the base handler has run.
			// OnAppearing fires on every return to this page, so the data requests repeat each
			// time.
			var fillDatabaseTask = new Task(FillDatabase);
			base.OnAppearing();
			fillDatabaseTask.Start();
		}

		async void OnMapsClick(object sender, EventArgs e)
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

		/// <summary>
		/// Runs on a thread-pool thread. None of these calls is awaited, so the method returns once
		/// each request has been started.
		/// </summary>
		static void FillDatabase()
		{
			App.ContestManager.GetEventAsync(Constants.SponsorsId, false);
			App.ContestManager.GetEventAsync(Constants.PeopleId, false);
			App.ContestManager.GetEventAsync(Constants.ContestId, false);
			App.ContestManager.GetPathPins(Constants.RoutePinsId, false);
			App.ContestManager.GetPathPins(Constants.LineupPinsId, false);
			App.ContestManager.GetMarkers(branoRo.Models.Enums.MarkerType.PortaPotty, Constants.PortaPottyMarkersId, false);
			App.FeedManager.GetFeedsAsync(Constants.UrlParadeInfo, false);
			App.ContestManager.GetCalendarEvents(Constants.ContestId, false);
		}
    }
}
