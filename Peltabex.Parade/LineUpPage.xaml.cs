/*
 * Shows a contest event's lineup as a grouped list. Each time the page appears, or the list is
 * pulled to refresh, the event is fetched from App.ContestManager. Its groups are sorted by
 * ViewOrder and each group's entries by Position, and each entry becomes a LineupModel inside a
 * LineupGroup in GroupedItems. IsRefreshing guards against overlapping refreshes and, negated, is
 * passed to GetEventAsync. Button handlers navigate to other pages.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Peltabex.Parade
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LineUpPage : ContentPage
    {
        private branoRo.Models.Event mEvent;
        public bool IsRefreshing { get; set; }
        public LineUpPage()
        {
            InitializeComponent();

            this.BackgroundColor = Color.FromHex("#006600");

            Title = "Parade Lineup";

            lstView.ItemSelected += OnItemSelected;

            // The list stays bound to this one collection instance, so LoadPage clears and refills
            // it instead of replacing it, and the ObservableCollection's change notifications
            // update the view.
            lstView.ItemsSource = GroupedItems;
            lstView.IsGroupingEnabled = true;
        }
        private branoRo.Models.Event Event
        {
            get
            {
                return mEvent;
            }
            set
            {
                mEvent = value;
            }

        }


        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await LoadPage();
        }

        private async Task LoadPage()
        {
            // On a pull-to-refresh IsRefreshing is true here, so false is passed; on a plain
            // appearance true is passed.
            mEvent = await App.ContestManager.GetEventAsync(Constants.ContestId, !IsRefreshing);
            // Clearing first means a null event leaves the list empty rather than showing stale
            // groups.
            GroupedItems.Clear();

            try
            {
                if (Event != null)
                {
                    var groups = (from o in mEvent.EventGroups orderby o.ViewOrder ascending select o).ToList();

                    foreach (var g in groups)
                    {
                        var entries = (from o in g.EventEntries orderby o.Position ascending select o).ToList();

                        var grp = new LineupGroup(g.Name?.Trim(), g.Name?.Trim(), g.Description?.Trim(), g.Manager?.Trim(), g.Location?.Trim());
                        foreach (var e in entries)
                        {
                            var img = Utilities.Base64ToImage(e.Logo);

                            // If Base64ToImage returns null, the entry gets a null image source
                            // instead of failing.
                            grp.Add(new LineupModel(e.Name?.Trim(), e.Position, e.Description?.Trim(), e.ShortDescription?.Trim(), img?.Source));
                        }

                        GroupedItems.Add(grp);
                    }
                }


            }
            catch (Exception)
            {
            }

            IsRefreshing = false;
        }

        private ObservableCollection<LineupGroup> GroupedItems { get; set; } = new ObservableCollection<LineupGroup>();


		/// <summary>
		/// Clearing the selection at once removes the highlight and lets the same row raise the
		/// event again when chosen later.
		/// </summary>
		void OnItemSelected (object sender, SelectedItemChangedEventArgs e)
		{
			((ListView)sender).SelectedItem = null;
		}

		void OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			var item = (LineupModel)e.Item;
		}

        protected async void OnRefreshing(object sender, EventArgs e)
        {
            // Skips a pull while a load is already running; LoadPage itself also resets the flag
            // when it finishes.
            if (IsRefreshing == false)
            {
                IsRefreshing = true;

                mEvent = null;


                await LoadPage();

                // Stops the list's pull-to-refresh indicator once the reload has rebuilt the
                // groups.
                lstView.EndRefresh();
                IsRefreshing = false;
            }
        }

        private async void OnHomeClick(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();

        }

        private async void OnDealsClick(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new DealMasterPage());

        }

        private async void OnMapsClick(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MapPage());

        }

        private async void OnMoreClick(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new FlyoutPage());

        }
    }
}
