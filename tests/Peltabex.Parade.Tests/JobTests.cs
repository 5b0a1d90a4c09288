using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Android.Content.PM;
using ParadeDevice;
using Plugin.Permissions;
using Xamarin.Forms;
using Xunit;

namespace Peltabex.Parade.Tests
{
    /// <summary>
    /// One test a job: the app launched on the phone stand-in against the service stand-in.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// The three news titles in the order the feed serves them; several tests check them.
        /// </summary>
        static readonly string[] News = { "Parade Route Announced", "Street Closures on Parade Day", "Where to Watch and Warm Up" };

        /// <summary>
        /// Path, relative to the session's data folder, of the sponsor event file that tests edit
        /// with EditData.
        /// </summary>
        static readonly string Sponsors = "event/" + Constants.SponsorsId + ".json";

        /// <summary>
        /// RemoveEmptyEntries drops blank lines, so exact comparisons see only rendered content.
        /// </summary>
        static string[] Lines(string screen) => screen.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

        static void InOrder(string screen, params string[] texts)
        {
            // Ordinal position of each text's first occurrence. Any -1 fails, and the positions
            // must not decrease: texts found at 5, 40 and 12 fail because 12 is before 40. The
            // message carries the whole screen.
            var at = texts.Select(t => screen.IndexOf(t, StringComparison.Ordinal)).ToArray();
            Assert.True(at.All(i => i >= 0) && at.SequenceEqual(at.OrderBy(i => i)), "not in order: " + string.Join(", ", texts) + Environment.NewLine + screen);
        }

        /// <summary>
        /// After launch the splash activity has given way to MainActivity, and fine-location
        /// permission has been asked for and granted.
        /// </summary>
        [Fact]
        public void Launch_goes_from_the_splash_activity_to_the_home_page()
        {
            using var app = new AppSession();
            Assert.IsType<Droid.MainActivity>(app.Phone.TopActivity);
            Assert.Equal(Permission.Granted, PermissionsImplementation.Current.Results[Android.Manifest.Permission.AccessFineLocation]);
            // The app's root is a NavigationPage with the carousel home on top.
            Assert.IsType<NavigationPage>(app.Phone.Run(() => Xamarin.Forms.Application.Current.MainPage));
            Assert.IsType<MainPageCarousel>(app.Page<Page>());
        }

        /// <summary>
        /// The home screen lists the news, marks one calendar event as next, and lists the four
        /// deals in order.
        /// </summary>
        [Fact]
        public void Home_shows_the_news_the_next_calendar_event_and_the_deals()
        {
            using var app = new AppSession();
            var screen = app.Screen;
            InOrder(screen, News);
            var events = new[] { ("Tree Lighting", new DateTime(2026, 12, 10)), ("Float Building Open House", new DateTime(2026, 12, 12)), ("Parade Step-Off", new DateTime(2026, 12, 20)),
                                 ("Cocoa Social", new DateTime(2026, 12, 20)), ("Band Breakfast", new DateTime(2026, 12, 21)), ("Awards Ceremony", new DateTime(2026, 12, 21)) };
            // The next event is the first, in date order, dated today or later; after the last
            // date FirstOrDefault gives a default tuple whose null name falls back to the last
            // event. On 15 December 2026 this picks Parade Step-Off, and before 10 December it
            // picks Tree Lighting.
            var next = events.FirstOrDefault(e => e.Item2 >= DateTime.Today).Item1 ?? events.Last().Item1;
            // The next event is shown on a line starting with "* ", with its name between " | "
            // separators.
            Assert.Contains(Lines(screen), l => l.StartsWith("* ") && l.Contains(" | " + next + " | "));
            InOrder(screen, "Free Cookie With Any Coffee", "Half-Price Hot Cocoa", "No-Fee Holiday Savings", "Kids Eat Free");
        }

        [Fact]
        public void Pulling_the_home_news_shows_what_the_feed_serves_now()
        {
            using var app = new AppSession();
            // The feed file is rewritten while the service runs, so only a fresh fetch on pull can
            // show the new title.
            app.EditData("feed/News/rss/category/1335/parade-information.xml", xml => xml.Replace("Where to Watch and Warm Up", "Parade Moved Indoors"));
            Assert.Contains("- Parade Moved Indoors", app.Do("pull"));
        }

        [Fact]
        public void A_calendar_card_opens_its_event()
        {
            using var app = new AppSession();
            var screen = app.Do("tap Cocoa Social");
            Assert.StartsWith("== Parade Event Detail ==", screen);
            var start = new DateTime(2026, 12, 20, 14, 0, 0);
            // Date and time are formatted with the current culture, as the screen shows them.
            InOrder(screen, "Cocoa Social", start.ToString("dddd MMMM dd, yyyy"), start.ToString("hh:mm tt"), "City Hall Atrium");
        }

        [Fact]
        public void A_deal_card_opens_its_sponsor_with_the_deals()
        {
            using var app = new AppSession();
            var screen = app.Do("tap Half-Price Hot Cocoa");
            Assert.StartsWith("== Parade Sponsor Detail ==", screen);
            InOrder(screen, "Harbor Street Bakery", "Free Cookie With Any Coffee", "Half-Price Hot Cocoa");
        }

        /// <summary>
        /// The second half checks that a pull waiting on an unanswering service does not block the
        /// main thread.
        /// </summary>
        [Fact]
        public void Line_up_lists_groups_and_entries_in_position_order()
        {
            using var app = new AppSession();
            InOrder(app.Do("tap Line-up"), "# Floats", "- 1 | Toy Workshop Float", "- 2 | Snow Queen Float", "- 3 | Gingerbread Village Float",
                    "# Marching Bands", "- 1 | Fire Department Pipes and Drums", "- 2 | University Pep Band", "- 3 | Eastside High School Band");
            // This listener never accepts, so a request sent to it waits without an answer.
            var slow = new TcpListener(IPAddress.Loopback, 0);
            slow.Start();
            ServerSetting.Apply("http://127.0.0.1:" + ((IPEndPoint)slow.LocalEndpoint).Port);
            var pulling = Task.Run(() => app.Do("pull"));
            // Pending becomes true once the app's request connects, so the pull is known to be in
            // flight.
            Assert.True(SpinWait.SpinUntil(slow.Pending, TimeSpan.FromSeconds(10)));
            // Reading the top page runs on the phone's main thread; it must finish within five
            // seconds while the request is still waiting.
            Assert.True(Task.Run(() => app.Page<Page>()).Wait(TimeSpan.FromSeconds(5)), "the main thread waits on the service");
            // Closing the listener ends the waiting request; the page must still list the line-up
            // it showed before.
            slow.Stop();
            Assert.Contains("Toy Workshop Float", pulling.Result);
        }

        [Fact]
        public void Deals_page_lists_the_deals_and_a_tap_opens_the_sponsor()
        {
            using var app = new AppSession();
            InOrder(app.Do("tap Deals"), "- [image] | Harbor Street Bakery | Free Cookie", "Half-Price Hot Cocoa", "- [image] | Genesee Valley Bank | No-Fee", "- [image] | Maple Leaf Diner | Kids Eat Free");
            // Appends a character outside the Base64 alphabet to the image data, so that image can
            // no longer be decoded.
            app.EditData(Sponsors, json => json.Replace("AAHGAPGwjmMQAAAAAElFTkSuQmCC", "AAHGAPGwjmMQAAAAAElFTkSuQmCC!"));
            app.Do("tap More");
            app.Do("tap Sponsors");
            // Opening Sponsors and pulling refetches the sponsor event; the Deals page must then
            // still list every deal.
            app.Do("pull");
            InOrder(app.Do("tap Deals"), "Free Cookie", "Half-Price Hot Cocoa", "No-Fee Holiday Savings", "Kids Eat Free");
            var screen = app.Do("tap Kids Eat Free");
            Assert.StartsWith("== Parade Sponsor Detail ==", screen);
            Assert.Contains("Maple Leaf Diner", screen);
        }

        /// <summary>
        /// Walks the map tabs, comparing only the marker: and line: lines of each screen.
        /// </summary>
        [Fact]
        public void Map_tabs_show_their_lines_and_markers_and_a_sponsor_marker_opens_its_panel()
        {
            using var app = new AppSession();
            var route = app.Do("tap Map");
            // The route tab has the start and end markers, named as spelled in the data and with
            // an empty snippet after " | ", and a six-point line.
            Assert.Equal(new[] { "marker: Pararde Start | ", "marker: Pararde End | ", "line: 6 points" }, Lines(route).Where(l => l.StartsWith("marker:") || l.StartsWith("line:")));
            var lineup = Lines(app.Do("tap Lineup"));
            Assert.Equal(new[] { "line: 8 points" }, lineup.Where(l => l.StartsWith("marker:") || l.StartsWith("line:")));
            var potties = Lines(app.Do("tap Potties")).Where(l => l.StartsWith("marker:")).ToList();
            Assert.Equal(3, potties.Count);
            // Three potty markers, none from entries with these descriptions.
            Assert.DoesNotContain(potties, l => l.Contains("to be announced") || l.Contains("Sponsor tent"));
            Assert.Equal(new[] { "marker: Harbor Street Bakery", "marker: Lakeview Hardware", "marker: Genesee Valley Bank" },
                         Lines(app.Do("tap Places")).Where(l => l.StartsWith("marker:")).Select(l => l.Split(" | ")[0]));
            var panel = app.Do("marker Lakeview Hardware");
            // Tapping a marker shows its panel after the marker list, with the name on a line of
            // its own, then the address and phone.
            InOrder(panel, "marker: Genesee Valley Bank", "\nLakeview Hardware\n", "48 Lake Avenue", "585-555-0102");
            // Tapping the map itself closes the panel.
            Assert.DoesNotContain("48 Lake Avenue", app.Do("map"));
            Assert.Equal(new[] { "marker: Harbor Street Bakery", "marker: Genesee Valley Bank" },
                         Lines(app.Do("tap Deals")).Where(l => l.StartsWith("marker:")).Select(l => l.Split(" | ")[0]));
            var map = app.Page<MapPage>();
            // Fires the route frame's tap gesture directly on the main thread; WaitQuiet then lets
            // the work it starts finish, and the route line must be back.
            app.Phone.Run(() => map.FindByName<Frame>("frmRoute").GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(map.FindByName<Frame>("frmRoute")));
            app.Phone.WaitQuiet();
            Assert.Contains("line: 6 points", app.Screen);
        }

        /// <summary>
        /// Each row of the More menu opens a page of the given type.
        /// </summary>
        [Theory]
        [InlineData("Home", typeof(MainPageCarousel))]
        [InlineData("Map", typeof(MapPage))]
        [InlineData("Line-up", typeof(LineUpPage))]
        [InlineData("News", typeof(InfoPage))]
        [InlineData("Events", typeof(EventsMasterPage))]
        [InlineData("Deals", typeof(DealMasterPage))]
        [InlineData("Sponsors", typeof(SponsorMasterPage))]
        [InlineData("People", typeof(PeoplePage))]
        public void More_menu_rows_open_their_pages(string row, Type page)
        {
            using var app = new AppSession();
            app.Do("tap More");
            app.Do("tap " + row);
            Assert.IsType(page, app.Page<Page>());
        }

        [Fact]
        public void News_page_lists_the_feed_with_an_image_only_where_the_item_has_one()
        {
            using var app = new AppSession();
            app.Do("tap More");
            var rows = Lines(app.Do("tap News")).Where(l => l.StartsWith("- ")).ToList();
            // Removes the "[image] | " part, keeps the text before the next " | " and drops the
            // leading "- ", leaving each title.
            Assert.Equal(News, rows.Select(r => r.Replace("- [image] | ", "- ").Split(" | ")[0].Substring(2)));
            // Only the first row carries an image, matching the feed, where only the first item
            // has an image.
            Assert.Equal(new[] { true, false, false }, rows.Select(r => r.StartsWith("- [image] | ")));
        }

        [Fact]
        public void Events_are_grouped_by_day_and_a_row_opens_its_detail()
        {
            using var app = new AppSession();
            app.Do("tap More");
            var screen = app.Do("tap Events");
            // Day headers are "# " and the long date; each event follows its day's header, and a
            // row shows its start time and place.
            InOrder(screen, "# " + new DateTime(2026, 12, 10).ToString("dddd MMMM dd, yyyy"), "Tree Lighting", "# " + new DateTime(2026, 12, 12).ToString("dddd MMMM dd, yyyy"),
                    "# " + new DateTime(2026, 12, 20).ToString("dddd MMMM dd, yyyy"), "Parade Step-Off", "Cocoa Social | 2:00PM, City Hall Atrium", "# " + new DateTime(2026, 12, 21).ToString("dddd MMMM dd, yyyy"));
            var detail = app.Do("tap Band Breakfast");
            Assert.StartsWith("== Parade Event Detail ==", detail);
            Assert.Contains("Maple Leaf Diner", detail);
        }

        [Fact]
        public void Sponsors_are_grouped_in_view_order_and_open_their_detail()
        {
            using var app = new AppSession();
            app.Do("tap More");
            InOrder(app.Do("tap Sponsors"), "# Platinum Sponsors", "- Genesee Valley Bank", "- Maple Leaf Diner", "# Gold Sponsors", "- Harbor Street Bakery", "- Lakeview Hardware");
            InOrder(app.Do("tap Lakeview Hardware"), "== Parade Sponsor Detail ==", "Lakeview Hardware", "585-555-0102", "store@lakeviewhardware.example", "http://lakeviewhardware.example");
            // With the fax set to null in the data, the pulled sponsor list must still render with
            // the same groups.
            app.EditData(Sponsors, json => json.Replace("\"Fax\": \"585-555-9999\"", "\"Fax\": null"));
            app.Do("back");
            InOrder(app.Do("pull"), "# Platinum Sponsors", "- Genesee Valley Bank", "- Maple Leaf Diner", "# Gold Sponsors", "- Harbor Street Bakery", "- Lakeview Hardware");
        }

        [Fact]
        public void People_are_grouped_with_a_title_only_where_there_is_one()
        {
            using var app = new AppSession();
            app.Do("tap More");
            var lines = Lines(app.Do("tap People"));
            // Joined with \n so InOrder runs over the non-empty lines only.
            InOrder(string.Join("\n", lines), "# Grand Marshals", "- Eleanor Whitcombe | Grand Marshal", "# Parade Committee", "- Priya Raman | Committee Chair");
            // A person without a title is a bare "- Name" line, with no trailing separator.
            Assert.Contains("- Tomasz Nowak", lines);
        }

        /// <summary>
        /// Back pops one page; Home pops to the root, leaving only one page on the stack.
        /// </summary>
        [Fact]
        public void Bottom_bar_home_returns_to_the_home_page_and_back_pops_one_page()
        {
            using var app = new AppSession();
            app.Do("tap Line-up");
            app.Do("tap More");
            Assert.StartsWith("== Parade Lineup ==", app.Do("back"));
            app.Do("tap Deals");
            Assert.StartsWith("== Peltabex Parade ==", app.Do("tap Home"));
            Assert.Equal(1, app.Phone.Run(() => App.Navigation.Navigation.NavigationStack.Count));
        }

        [Fact]
        public void A_sponsors_phone_email_and_website_open_their_links()
        {
            using var app = new AppSession();
            app.Do("tap More");
            app.Do("tap Sponsors");
            app.Do("tap Genesee Valley Bank");
            // The phone number opens as tel:, the e-mail as mailto:, and the website as given;
            // OpenedUris records them in that order.
            app.Do("tap 585-555-0104");
            app.Do("tap info@geneseevalleybank.example");
            Assert.Contains("(opened http://geneseevalleybank.example/)", app.Do("tap http://geneseevalleybank.example"));
            Assert.Equal(new[] { "tel:585-555-0104", "mailto:info@geneseevalleybank.example", "http://geneseevalleybank.example/" }, app.Phone.OpenedUris.Select(u => u.ToString()));
            app.EditData(Sponsors, json => json.Replace("http://mapleleafdiner.example", "www.mapleleafdiner.example"));
            app.Do("back");
            app.Do("pull");
            app.Do("tap Maple Leaf Diner");
            Assert.Contains("(opened http://www.mapleleafdiner.example/)", app.Do("tap www.mapleleafdiner.example"));
        }

        /// <summary>
        /// Visits and pulls each page while the service runs, then stops it and relaunches; Launch
        /// clears the app's static caches, so everything shown afterwards comes from the phone's
        /// database.
        /// </summary>
        [Fact]
        public void Line_up_events_news_and_the_route_show_offline_once_a_refresh_stored_them()
        {
            using var app = new AppSession();
            app.Do("pull");
            app.Do("tap Map");
            app.Do("back");
            app.Do("tap Line-up");
            app.Do("tap More");
            app.Do("tap Events");
            app.Do("pull");
            app.Do("back");
            app.Do("tap News");
            app.Do("pull");
            app.StopServer();
            app.Launch();
            Assert.Contains("| Parade Route Announced |", app.Screen);
            Assert.Contains("line: 6 points", app.Do("tap Map"));
            app.Do("back");
            InOrder(app.Do("pull"), News);
            Assert.Contains("Toy Workshop Float", app.Do("tap Line-up"));
            app.Do("tap More");
            Assert.Contains("Awards Ceremony", app.Do("tap Events"));
            app.Do("back");
            Assert.Contains("Where to Watch and Warm Up", app.Do("tap News"));
        }

        [Fact]
        public void Map_markers_carry_their_type_icon_and_a_potty_marker_tap_reaches_its_pin_by_snippet()
        {
            using var app = new AppSession();
            app.Do("tap Map");
            var map = app.Phone.OnScreenMap();
            Assert.Equal(new[] { (43.162, -77.6043), (43.1536, -77.60455) }, map.Markers.Select(m => (m.Position.Latitude, m.Position.Longitude)));
            Assert.All(map.Markers, m => Assert.Equal(Droid.Resource.Drawable.marker_startend, m.Icon.ResourceId));
            app.Do("tap Potties");
            Assert.All(map.Markers, m => Assert.Equal(Droid.Resource.Drawable.marker_potty, m.Icon.ResourceId));
            var shelter = map.Markers.Single(m => m.Snippet == "Restrooms at the bus shelter").Position;
            // A potty marker is named by title and snippet; tapping it centres the map on that
            // marker with a one-mile radius. Invariant formatting keeps a dot as the decimal mark.
            Assert.Contains(FormattableString.Invariant($"map: centre {shelter.Latitude},{shelter.Longitude} radius 1 mi"), app.Do("marker Porta Potty | Restrooms at the bus shelter"));
            app.Do("tap Places");
            // Places markers are coloured with hue 30 rather than drawn from a marker resource.
            Assert.All(map.Markers, m => Assert.Equal(30f, m.Icon.Hue));
        }

        [Fact]
        public void Other_home_layouts_and_the_splash_page_open_and_their_buttons_open_pages()
        {
            using var app = new AppSession();
            // Swaps the app's main page on the main thread and waits until the phone settles.
            void Show(Func<Page> page) { app.Phone.Run(() => Xamarin.Forms.Application.Current.MainPage = page()); app.Phone.WaitQuiet(); }
            Show(() => new NavigationPage(new MainPageGrid()));
            // Waits up to ten seconds until the database holds the six calendar events and the
            // three news items before tapping.
            Assert.True(app.Phone.WaitFor(() => App.Database.GetEvents(Constants.ContestId).Count == 6 && App.Database.GetFeeds(Constants.UrlParadeInfo).Count == 3, TimeSpan.FromSeconds(10)));
            // The grid home's map button has no text, so it is found by its image file name.
            app.Do("tap [image btn_map.png]");
            Assert.IsType<MapPage>(app.Page<Page>());
            Show(() => new NavigationPage(new MainPageVertical()));
            app.Do("tap Lineup");
            Assert.IsType<LineUpPage>(app.Page<Page>());
            Show(() => new NavigationPage(new MainPage()));
            app.Do("tap Sponsors");
            Assert.IsType<SponsorMasterPage>(app.Page<Page>());
            Show(() => new MainPageTabbed());
            Assert.Contains("Street Closures on Parade Day", app.Screen);
            Show(() => new SplashPage());
            // The splash page moves on by itself to the carousel home.
            Assert.True(app.Phone.WaitFor(() => app.Phone.TopPage is MainPageCarousel, TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void Calendar_view_model_orders_by_start_composes_its_texts_and_filters_by_name()
        {
            using var app = new AppSession();
            // The calendar view model is taken from the binding context of the carousel's calendar
            // view.
            var calendar = app.Phone.Run(() => (ViewModel.CalendarEventsViewModel)app.Page<MainPageCarousel>().FindByName<CarouselView>("carCalEvent").BindingContext);
            var byDate = new[] { "Tree Lighting", "Float Building Open House", "Parade Step-Off", "Cocoa Social", "Band Breakfast", "Awards Ceremony" };
            Assert.Equal(byDate, calendar.CalendarEvents.Select(e => e.Name));
            var cocoa = calendar.CalendarEvents.Single(e => e.Name == "Cocoa Social");
            // ShortDescription is the start time as "h:mmtt", a space and the place; ImagePath
            // names the day of the month, 20.
            Assert.Equal((new DateTime(2026, 12, 20, 14, 0, 0).ToString("h:mmtt") + " City Hall Atrium", "icon_event_day_20_time.png"), (cocoa.ShortDescription, cocoa.ImagePath));
            // Filtering ignores case: "COCOA" keeps Cocoa Social, and an empty filter brings back
            // all six in date order.
            app.Phone.Run(() => calendar.FilterCommand.Execute("COCOA"));
            Assert.Equal(new[] { "Cocoa Social" }, calendar.CalendarEvents.Select(e => e.Name));
            app.Phone.Run(() => calendar.FilterCommand.Execute(""));
            Assert.Equal(byDate, calendar.CalendarEvents.Select(e => e.Name));
        }
    }
}
