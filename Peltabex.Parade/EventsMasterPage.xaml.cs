/*
 * Shows a contest's calendar events in a list grouped by day, with toolbar handlers that navigate
 * to the other parade pages. OnAppearing and pull-to-refresh both run LoadPage, which fetches the
 * events, sorts them and rebuilds GroupedItems in place. The list is bound to that collection
 * once, in the constructor, so clearing and refilling it updates the display. IsRefreshing is
 * shared by the refresh handler and LoadPage, and its negation is passed to the fetch.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

using branoRo.Models;

namespace Peltabex.Parade
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EventsMasterPage : ContentPage
    {
        public bool IsRefreshing { get; set; }

        private List<CalendarEvent> mCalendarEvents;
        private List<CalendarEvent> CalendarEvents
        {
            get
            {
                return mCalendarEvents;
            }
            set { mCalendarEvents = value; }
        }

        private ObservableCollection<ParadeGroup> GroupedItems { get; set; } = new ObservableCollection<ParadeGroup>();

        public EventsMasterPage()
        {
            InitializeComponent();

            BackgroundColor = Color.FromHex("#006600");
            Title = "Parade Events";

            // Observe when the item in the list is selected.
            lstView.ItemSelected += OnItemSelected;

            // Bound once here; LoadPage only mutates this same collection, so the list reflects
            // changes through its change notifications.
            lstView.ItemsSource = GroupedItems;
            lstView.IsGroupingEnabled = true;
        }

        /// <summary>
        /// Runs each time the page appears, so events are refetched on every return to this page.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await LoadPage();
        }

        private async Task LoadPage()
        {
            // During a pull-to-refresh IsRefreshing is true, so false is passed here; otherwise
            // true.
            mCalendarEvents = await App.ContestManager.GetCalendarEvents(Constants.ContestId, !IsRefreshing);
            // Cleared before the try block, so if grouping throws, the groups added before the
            // failure remain shown.
            GroupedItems.Clear();

            try
            {
                if(CalendarEvents != null)
                {
                    var calendarEvents = mCalendarEvents.OrderBy(e => e.DateEventStart).ToList();
                    // Because events are sorted by start, each calendar date produces exactly one
                    // group. An event whose date equals DateTime.MinValue matches this initial
                    // value, gets no group, and the null check below skips it.
                    var lastDate = DateTime.MinValue;
                    ParadeGroup paradeGroup = null;

                    foreach (var calendarEvent in calendarEvents)
                    {
                        if (calendarEvent.DateEventStart.Date != lastDate)
                        {
                            lastDate = calendarEvent.DateEventStart.Date;
                            paradeGroup = new ParadeGroup(calendarEvent.DateEventStart.ToString("dddd MMMM dd, yyyy"), calendarEvent.DateEventStart.ToString("yy"));
                            GroupedItems.Add(paradeGroup);
                        }

                        if(paradeGroup != null)
                        {
                            // Falls back to Location when ShortDescription is null, empty or
                            // whitespace.
                            var descriptor = string.IsNullOrWhiteSpace(calendarEvent.ShortDescription) ? calendarEvent.Location : calendarEvent.ShortDescription;

                            // With an English culture, a 2:30 PM start gives the detail "2:30PM, "
                            // plus the descriptor, and day 5 gives icon
                            // "icon_event_day_05_time.png".
                            paradeGroup.Add(new EventModel(calendarEvent.Name, calendarEvent.DateEventStart, calendarEvent.DateEventEnd, calendarEvent.Description,
                                                           calendarEvent.DateEventStart.ToString("h:mmtt") + ", " + descriptor, calendarEvent.Location,
                                                           "icon_event_day_" + calendarEvent.DateEventStart.Day.ToString("D2") + "_time.png"));
                        }  
                    }
                }
            }
            catch (Exception)
            {
            }

            IsRefreshing = false;
        }

        #region Event Handlers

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

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is EventModel item)
            {
                // Throws if TargetType does not build an EventDetailPage; the page is pushed only
                // when SetEvent accepts the item.
                var eventDetailPage = (EventDetailPage)Activator.CreateInstance(item.TargetType);

                if (eventDetailPage.SetEvent(item))
                {
                    await Navigation.PushAsync(eventDetailPage);
                }

                // Manually deselect item.
                lstView.SelectedItem = null;
            }
        }

        protected async void OnRefreshing(object sender, EventArgs e)
        {
            // Ignores a refresh while one is already running, so two reloads never overlap.
            if (!IsRefreshing)
            {
                IsRefreshing = true;
                mCalendarEvents = null;
                await LoadPage();
                // Stops the list's refresh spinner once the reload finishes.
                lstView.EndRefresh();
                IsRefreshing = false;
            }
        }

        #endregion

    }
}
