/*
 * Builds the app's tabbed main screen with six tabs. The constructor loads the XAML, clears any
 * children it declared, then adds the six pages in a fixed order, each with its own icon and
 * title. The click handlers push a new page instance onto the navigation stack instead of
 * switching to the matching tab.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Peltabex.Parade
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageTabbed : TabbedPage
    {
        #region Constructor

        public MainPageTabbed()
        {
            // This must run before Children.Clear, so that the clear removes whatever the markup
            // added.
            InitializeComponent();

            this.BackgroundColor = Color.FromHex("#006600");

            Title = "Peltabex Parade";

            // Clearing first means the tabs come only from the Add calls below, with no duplicates
            // from the XAML.
            Children.Clear();
            
            // The Add order is the tab order: Info is first and Events is last.
            Children.Add(new InfoPage { Icon = "btn_bar_info.png", Title = "Info" });

            Children.Add(new LineUpPage { Icon = "btn_bar_lineup.png", Title = "LineUp"});

            Children.Add(new PeoplePage { Icon = "btn_bar_people.png", Title = "People" });

            Children.Add(new MapPage { Icon = "btn_bar_map.png", Title = "Map" });

            Children.Add(new SponsorMasterPage { Icon = "btn_bar_sponsors.png", Title = "Sponsors" });

            Children.Add(new EventsMasterPage { Icon = "btn_bar_events.png", Title = "Events" });
        }

        #endregion

        #region Button Clicks

        /// <summary>
        /// Each handler creates a fresh page, so that page shares no state with the tab's instance
        /// of the same type.
        /// </summary>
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

        #endregion
    }
}
