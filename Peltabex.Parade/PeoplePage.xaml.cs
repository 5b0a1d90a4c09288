/*
 * Shows the people of one event as a grouped list on a Xamarin.Forms page, with each group's
 * entries under a group header. Each time the page appears, and on pull-to-refresh, LoadPage
 * fetches the event through App.ContestManager, sorts its groups and each group's entries by
 * Position, and rebuilds GroupedItems, which is bound to lstView. OnRefreshing and LoadPage share
 * IsRefreshing, which blocks overlapping refreshes and sets the fetch's second argument. The
 * remaining click handlers push other pages or return to the root.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using branoRo.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Peltabex.Parade
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class PeoplePage : ContentPage
    {
        Event mEvent;
        private Event Event
        {
            get {
                return mEvent;
            }
            set {
                mEvent = value;
            }
        }

        /// <summary>
        /// A plain auto-property that raises no change notice, so it only steers the code here and
        /// does not update any binding.
        /// </summary>
        public bool IsRefreshing { get; set; }

        public PeoplePage ()
        {
            InitializeComponent ();
            BackgroundColor = Color.FromHex("#006600");
            Title = "Parade People";


            lstView.ItemSelected += OnItemSelected;
            // LoadPage refills this same collection, so the list updates without rebinding.
            lstView.ItemsSource = GroupedItems;
            lstView.IsGroupingEnabled = true;
        }

        /// <summary>
        /// This runs on every appearance, including a return from a pushed page, so the list is
        /// fetched again each time.
        /// </summary>
        protected override async void OnAppearing ()
        {
            base.OnAppearing ();
            await LoadPage ();
        }

        ObservableCollection<PersonGroup> GroupedItems = new ObservableCollection<PersonGroup> ();
        async Task LoadPage ()
        {
            // The second argument is false only while a pull-to-refresh is running.
            mEvent = await App.ContestManager.GetEventAsync (Constants.PeopleId, !IsRefreshing);
            // Clearing first means a failed fetch leaves an empty list rather than stale groups.
            GroupedItems.Clear ();

            // Any exception is ignored, so a failure partway through leaves only the groups added
            // before it.
            try {
                if (Event != null) {
                    // Groups with Position 2 and 1 show as 1 then 2, and entries are ordered the
                    // same way inside each group.
                    foreach (var g in mEvent.EventGroups.OrderBy (o => o.Position).ToList ()) {
                        var entries = g.EventEntries.OrderBy (o => o.Position).ToList ();
                        var personGroup = new PersonGroup (g.Name, g.Location);
                        foreach (var e in entries) {

                            // The null-conditional calls pass a null value through untrimmed, and
                            // a null result from Base64ToImage gives a null image source.
                            personGroup.Add (new PersonModel (e.Name?.Trim (), e.Title?.Trim (), e.Description?.Trim (), e.ShortDescription?.Trim (),
                                Utilities.Base64ToImage (e.Logo)?.Source));
                        }                   
                        GroupedItems.Add (personGroup);
                    }
                }
            }catch(Exception) {

            }

            // Clearing it here also resets the flag after a load started by OnAppearing.
            IsRefreshing = false;
        }

        void OnItemSelected (object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection keeps a tapped row from staying highlighted.
            lstView.SelectedItem = null;
        }

        void OnItemTapped (object sender, ItemTappedEventArgs e)
        {
            var item = (PersonModel)e.Item;
        }

        protected async void OnRefreshing (object sender, EventArgs e)
        {
            if (IsRefreshing)
                return;

            // This must be set before LoadPage so the fetch sees a refresh in progress.
            IsRefreshing = true;
            mEvent = null;
            await LoadPage ();
            // This stops the pull-to-refresh spinner.
            lstView.EndRefresh ();
            IsRefreshing = false;
        }

        async void OnHomeClick (object sender, EventArgs e)
        {
            // This returns to the first page on the navigation stack and drops every page above
            // it.
            await this.Navigation.PopToRootAsync ();
        }

        async void OnLineupClick (object sender, EventArgs e)
        {
            await this.Navigation.PushAsync (new LineUpPage ());
        }

        async void OnDealsClick (object sender, EventArgs e)
        {
            await this.Navigation.PushAsync (new DealMasterPage ());
        }

        async void OnMapsClick (object sender, EventArgs e)
        {
            await this.Navigation.PushAsync (new MapPage ());
        }

        async void OnMoreClick (object sender, EventArgs e)
        {

            await this.Navigation.PushAsync (new FlyoutPage ());
        }
    }
}
