/*
 * Shows the sponsors of an event as a grouped, selectable list. Each time the page appears,
 * LoadPage fetches the sponsors event from App.ContestManager and rebuilds the GroupedItems
 * collection that lstView is bound to. It adds one SponsorGroup per event group, ordered by
 * ViewOrder, and orders the entries in each group by Position. Pull-to-refresh reloads through the
 * same path, using IsRefreshing both as a guard and as the second argument to the fetch. Selecting
 * a sponsor opens its detail page, and the click handlers push other pages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Peltabex.Parade
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SponsorMasterPage : ContentPage
    {

        #region FIELDS
        private branoRo.Models.Event mEvent;

        #endregion


        #region INTERFACE

        /// <summary>
        /// True only while OnRefreshing is running. LoadPage passes its negation to GetEventAsync
        /// and sets it back to false when it finishes.
        /// </summary>
        public bool IsRefreshing { get; set; }

        #endregion

        #region PROPERTIES
        private branoRo.Models.Event Event
        {
            get
            {
                return mEvent;

            }
            set { this.mEvent = value; }
        }

        private ObservableCollection<SponsorGroup> GroupedItems { get; set; } = new ObservableCollection<SponsorGroup>();

        #endregion

        #region CONSTRUCTOR
        public SponsorMasterPage()
		{
            InitializeComponent();

            this.BackgroundColor = Color.FromHex("#006600");
            this.Title = "Parade Sponsors";

            lstView.ItemSelected += OnItemSelected;
            // The list is bound to this one collection once, so the Clear and Add calls in
            // LoadPage update it without reassigning ItemsSource.
            lstView.ItemsSource = GroupedItems;
            lstView.IsGroupingEnabled = true;

        }
        #endregion


        #region METHODS
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await LoadPage();
        }

        private async Task LoadPage()
        {
            // On a normal appearance this passes true as the second argument; during a
            // pull-to-refresh it passes false.
            mEvent = await App.ContestManager.GetEventAsync(Constants.SponsorsId, !IsRefreshing);
            GroupedItems.Clear();

            // Any exception while building the groups is caught and ignored, so the list keeps
            // whatever groups were added before it.
            try
            {
                if (Event != null)
                {
                    foreach (branoRo.Models.EventGroup g in mEvent.EventGroups.OrderBy(g => g.ViewOrder))
                    {
                        List<branoRo.Models.EventEntry> entries = g.EventEntries.OrderBy(o => o.Position).ToList();

                        SponsorGroup sg = new SponsorGroup(g.Name, "");

                        foreach (branoRo.Models.EventEntry entry in entries)
                        {
                            // Each text field is trimmed through null-propagation, so a null field
                            // stays null. The logo is decoded from Base64, and its Source is null
                            // whenever Base64ToImage returns null.
                            sg.Add(new SponsorModel(entry.Id.ToString(), entry.Name?.Trim(), entry.Description?.Trim(), entry.ShortDescription?.Trim(), entry.Address?.Trim(), entry.Website?.Trim(), entry.Email?.Trim(), entry.Phone?.Trim(),entry.Fax?.Trim(), entry.Postal?.Trim(),entry.Unit?.Trim(), entry.Street?.Trim(), entry.City?.Trim(), entry.Region?.Trim(), entry.Country?.Trim(), Utilities.Base64ToImage(entry.Logo)?.Source));
                        }

                        GroupedItems.Add(sg);
                    }

                }
            }
            catch (Exception)
            {

            }
            IsRefreshing = false;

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

        protected async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as SponsorModel;
            if (item != null)
            {
                // The page type comes from the model's TargetType and is cast to
                // SponsorDetailPage, so TargetType must be that type or a subclass of it.
                var detailPage = (SponsorDetailPage)Activator.CreateInstance(item.TargetType);
                detailPage.SetSponsor(item);
                await Navigation.PushAsync(detailPage);

                // Clearing the selection lets the same sponsor be tapped again. It raises
                // ItemSelected with null, which the check above ignores.
                lstView.SelectedItem = null;
            }
        }

        protected async void OnRefreshing(object sender, EventArgs e)
        {
            // This skips a second refresh while one is already loading.
            if (IsRefreshing == true) return;

            
                IsRefreshing = true;

                this.mEvent = null;

                await LoadPage();

            // This stops the list's pull-to-refresh indicator once loading ends.
            lstView.EndRefresh();

            IsRefreshing = false;
        }

        #endregion
    }
}
