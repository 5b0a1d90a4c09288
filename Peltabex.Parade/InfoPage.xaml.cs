/*
 * Shows parade information from an RSS feed as a list, reloading it each time the page appears and
 * on pull-to-refresh, and offers buttons that navigate to other pages. LoadPage fetches items
 * through App.FeedManager and rebuilds GroupedItems, the collection bound as the list's source.
 * OnRefreshing wraps LoadPage in the IsRefreshing flag, so a second refresh gesture is ignored
 * while one is running.
 */
using Peltabex.Parade.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Peltabex.Parade
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPage : ContentPage
    {
        private List<RssFeedItem> mItems;
        public bool IsRefreshing { get; set; }
        private List<RssFeedItem> Items
        {
            get
            {
                return mItems;
            }
            set { mItems = value; }
        }
        private ObservableCollection<InfoViewModel> GroupedItems { get; set; } = new ObservableCollection<InfoViewModel>();

        public InfoPage()
        {
            InitializeComponent();
            BackgroundColor = Color.FromHex("#006600");
            Title = "Parade Information";
        }

        /// <summary>
        /// Runs every time the page becomes visible, including on return from a pushed page, so the
        /// feed is fetched again each time.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await LoadPage();
        }

        private async Task LoadPage()
        {
            // The second argument is true on a normal appearance and false during a
            // pull-to-refresh, because OnRefreshing sets IsRefreshing before calling this method.
            mItems = await App.FeedManager.GetFeedsAsync(Constants.UrlParadeInfo, !IsRefreshing);
            // When the fetch returns null, the list keeps what it showed before.
            if (Items != null)
            {
                lstView.ItemsSource = GroupedItems;
                // Clearing the same bound collection, rather than replacing it, updates the list
                // in place and stops repeated loads from duplicating entries.
                GroupedItems.Clear();
                foreach (var mFeed in mItems)
                {
                    // ShowImage is false for a null, empty or whitespace-only image string such as
                    // "  ".
                    var mViewModel = new InfoViewModel
                    {
                        Title = mFeed.Title,
                        Description = mFeed.Description,
                        Image = mFeed.Image,
                        ShowImage = !String.IsNullOrWhiteSpace(mFeed.Image)
                    };
                    GroupedItems.Add(mViewModel);
                }
                IsRefreshing = false;
            }
        }

        private async void OnHomeClick(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
        }

        private async void OnLineupClick(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LineUpPage());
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

        protected async void OnRefreshing(object sender, EventArgs e)
        {
            // Ignores a refresh gesture while a refresh is already running.
            if (!IsRefreshing)
            {
                IsRefreshing = true;
                mItems = null;
                await LoadPage();
                lstView.EndRefresh();
                IsRefreshing = false;
            }
        }
    }
}
