/*
 * Main page of the app. The constructor starts background fetches for news, sponsors and calendar
 * data through the App managers without waiting for them, builds the XAML UI, and scrolls the
 * calendar carousel to the first event dated today or later. Each time the page appears, a random
 * deal is shown. The first time any instance of the page disappears, a second batch of fetches
 * starts for the other pages. Tap and click handlers push detail or section pages, and
 * pull-to-refresh reloads the news list.
 */
using Peltabex.Parade.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using branoRo.Models;
using static branoRo.Models.Enums;

namespace Peltabex.Parade
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageCarousel : ContentPage
    {
        /// <summary>
        /// Static, so every instance and every OnAppearing call draws from one random sequence.
        /// </summary>
        private static readonly Random random = new Random();
        /// <summary>
        /// Static and shared by all instances: it stays true until the first disappearance of any
        /// MainPageCarousel, so the second batch of fetches starts once per process.
        /// </summary>
        static bool isInitialLoad = true;
        public bool IsNewsRefreshing { get; set; }
        public MainPageCarousel()
        {
            // The fetches start before the UI is built, and the constructor does not wait for them
            // to finish.
            FillDatabaseForMainPage();

            InitializeComponent();

            BackgroundColor = Color.FromHex("#006600");

            this.Title = "Peltabex Parade";

            // Must run after InitializeComponent, which creates carCalEvent; its ItemsSource must
            // already be non-null here.
            SetCalendarItem();

            imgAppSponsor.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Device.OpenUri(new Uri("http://appsponsor.example")))
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            SetRandomDealItem();
        }

        protected override void OnDisappearing()
        {
            if (isInitialLoad)
            {
                FillDatabaseForRemainingPages();
                isInitialLoad = false;
            }

            base.OnDisappearing();
        }

        /// <summary>
        /// Walks the events in list order and stops at the first one whose start date is today or
        /// later, falling back to the last index. For example, with events dated yesterday and
        /// tomorrow, i becomes 1. If every event is past, i is the last index. If the list is
        /// empty, the loop never runs and the position is 0. Returns the event count, not the
        /// chosen index.
        /// </summary>
        int SetCalendarItem()
        {
            int count = carCalEvent.ItemsSource.OfType<CalendarEvent>().Count();
            DateTime today = DateTime.Today;
            CalendarEvent[] calEvents = carCalEvent.ItemsSource.OfType<CalendarEvent>().ToArray();

            int i;
            for (i = 0; i < count; i++)
            {
                DateTime activity = calEvents[i].DateEventStart.Date;

                int diff = activity.CompareTo(today);
                if (diff == 0 || diff > 0 || i == count - 1)
                {
                    break;
                }
            }

            carCalEvent.SetValue(CarouselView.PositionProperty, i);

            return count;
        }

        /// <summary>
        /// random.Next(count) gives an index from 0 to count-1. With no deals, Next(0) returns 0.
        /// The method returns the chosen index.
        /// </summary>
        int SetRandomDealItem()
        {
            int count = carDeal.ItemsSource.OfType<Deal>().Count();

            int pos = random.Next(count);
            {
                carDeal.SetValue(CarouselView.PositionProperty, pos);
            }

            return pos;

        }

        private static void FillDatabaseForMainPage()
        {
            var gettingNews = App.FeedManager.GetFeedsAsync(Constants.UrlParadeInfo);

            var gettingSponsors = App.ContestManager.GetEventAsync(Constants.SponsorsId);

            var gettingCalendar = App.ContestManager.GetCalendarEvents(Constants.ContestId);

            // The three tasks were already started by the calls above. This wrapper only awaits
            // them on a pool thread, and nothing awaits the wrapper itself.
            Task.Run(async () =>
            {
                await Task.WhenAll(gettingNews, gettingSponsors, gettingCalendar);
            });
        }

        private static void FillDatabaseForRemainingPages()
        {
            var gettingContest = App.ContestManager.GetEventAsync(Constants.ContestId);

            var gettingPeople = App.ContestManager.GetEventAsync(Constants.PeopleId);

            var gettingRoute = App.ContestManager.GetPathPins(Constants.RoutePinsId);

            var gettingLineup = App.ContestManager.GetPathPins(Constants.LineupPinsId);

            var gettingPotties = App.ContestManager.GetMarkers(MarkerType.PortaPotty, Constants.PortaPottyMarkersId);

            // Same pattern as FillDatabaseForMainPage: the five fetches are already running, and
            // the caller does not wait for them.
            Task.Run(async () =>
            {
                await Task.WhenAll(gettingContest, gettingPeople, gettingRoute, gettingLineup, gettingPotties);
            });

        }
        async void OnHomeClick(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
        }

        async void OnLineupClick(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LineUpPage());
        }

        async void OnDealsClick(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new DealMasterPage());
        }

        async void OnMapsClick(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MapPage());
        }

        async void OnMoreClick(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new FlyoutPage());
        }

        protected void OnDealFrameTapped(object sender, EventArgs e)
        {
            // Looks up the deal at the carousel's current position in a fresh array of the items.
            // Its EventEntryId is passed to the detail page before the page is pushed.
            Deal[] deals = carDeal.ItemsSource.OfType<Deal>().ToArray();
            int pos = carDeal.Position;
            Deal tappedDeal = deals[pos];
            var detPage = new SponsorDetailPage();
            detPage.SetEventEntry(tappedDeal.EventEntryId);
            Navigation.PushAsync(detPage);
        }

        async void OnCalendarFrameTapped(object sender, EventArgs e)
        {
            var calEvents = carCalEvent.ItemsSource.OfType<CalendarEvent>().ToArray();
            int pos = carCalEvent.Position;
            var calEvent = calEvents[pos];

            var detPage = new EventDetailPage();
            // The detail page is pushed only when SetCalEvent returns true.
            if (detPage.SetCalEvent(calEvent))
                await Navigation.PushAsync(detPage);
        }

        protected async void OnRefreshing(object sender, EventArgs e)
        {
            // The flag stops overlapping refresh events from starting a second fetch. Because the
            // flag is set to true first, the second argument below is always false.
            if (!IsNewsRefreshing)
            {
                IsNewsRefreshing = true;
                // Setting ItemsSource to null first empties the list while the fetch is running.
                lsNews.ItemsSource = null;
                lsNews.ItemsSource = await App.FeedManager.GetFeedsAsync(Constants.UrlParadeInfo, !IsNewsRefreshing);
                lsNews.EndRefresh();
                IsNewsRefreshing = false;
            }
        }

        private void colCalEvent_ScrollToRequested(object sender, ScrollToRequestEventArgs e)
        {
            var position = e.ScrollToPosition;
            var index = e.Index;
            var item = e.Item;
        }
    }
}
