using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using branoRo.Models;
using ParadeDevice;
using ParadeServer;
using Peltabex.Parade;
using Xunit;

namespace Peltabex.Parade.Tests
{
    public class RuleTests
    {
        /// <summary>The web as the test sets it: one item named Gives, or nothing (null) when Gives is null.</summary>
        sealed class FakeContestService : IContestService
        {
            /// <summary>
            /// Null makes every method return null, like a failed fetch.
            /// </summary>
            public string Gives;
            /// <summary>
            /// Counts requests across all four methods.
            /// </summary>
            public int Calls;

            public Task<Event> GetEventAsync(string eventId)
            {
                Calls++;
                // Guid.Parse throws on an id that is not a GUID.
                return Task.FromResult(Gives == null ? null : new Event { Id = Guid.Parse(eventId), Name = Gives, EventGroups = new List<EventGroup>() });
            }

            public Task<List<ContestPathPin>> GetPinsAsync(string id) => Give(() => new ContestPathPin { Id = Gives, ContestRoutePathId = id });

            /// <summary>
            /// Give increments Calls before make runs, so the first marker gets id 1, the second id
            /// 2.
            /// </summary>
            public Task<List<Marker>> GetMarkersAsync(Enums.MarkerType markerType, string eventId) =>
                Give(() => new Marker { Id = Calls, MarkerType = markerType, Description = Gives });

            public Task<List<CalendarEvent>> GetEventsAsync(string contestid) =>
                Give(() => new CalendarEvent { Id = Guid.NewGuid(), ContestId = contestid, Name = Gives });

            Task<List<T>> Give<T>(Func<T> make)
            {
                Calls++;
                return Task.FromResult(Gives == null ? null : new List<T> { make() });
            }
        }

        /// <summary>
        /// One event id for every test in the class; the fresh database each test uses keeps them
        /// apart.
        /// </summary>
        static readonly string Id = Guid.NewGuid().ToString();

        static (FakeContestService, ContestEntryManager) NewManager()
        {
            var web = new FakeContestService();
            return (web, new ContestEntryManager(web, new ParadeDatabase(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3"))));
        }

        [Fact]
        public async Task GetEventAsync_saves_every_web_result_answers_a_local_hit_without_the_web_and_falls_back_to_local()
        {
            var (web, manager) = NewManager();

            // An id that is not a GUID gives null without any web call.
            Assert.Null(await manager.GetEventAsync("not-a-guid"));
            Assert.Equal(0, web.Calls);

            web.Gives = "A";
            // The database is empty, so the web answers A and A is saved.
            Assert.Equal("A", (await manager.GetEventAsync(Id)).Name);
            web.Gives = "B";
            // The local copy answers A; the web is not asked, so Calls stays 1.
            Assert.Equal("A", (await manager.GetEventAsync(Id)).Name);
            Assert.Equal(1, web.Calls);
            // False skips the local copy: the web answers B, which replaces A.
            Assert.Equal("B", (await manager.GetEventAsync(Id, false)).Name);
            web.Gives = null;
            // The web gives null, so the manager falls back to the saved B.
            Assert.Equal("B", (await manager.GetEventAsync(Id, false)).Name);
        }

        [Theory]
        [InlineData("CalendarEvents")]
        [InlineData("PathPins")]
        [InlineData("Markers")]
        public async Task A_list_is_saved_only_when_the_local_store_was_bypassed_and_the_local_copy_answers_when_the_web_gives_nothing(string list)
        {
            var (web, manager) = NewManager();
            Func<bool, Task<string>> get = list switch
            {
                "CalendarEvents" => async local => (await manager.GetCalendarEvents(Id, local)).Single().Name,
                "PathPins" => async local => (await manager.GetPathPins(Id, local)).Single().Id,
                _ => async local => (await manager.GetMarkers(Enums.MarkerType.PortaPotty, Id, local)).Single().Description,
            };

            // Trace: get(true) with an empty store asks the web and gets A, but does not save it,
            // so the next get(true) also asks the web and gets B. get(false) fetches B and saves
            // it. After that, get(true) answers B locally, so Calls stays at 3. get(false) then
            // fetches and saves C, and a null web answer falls back to C.
            web.Gives = "A";
            Assert.Equal("A", await get(true));
            web.Gives = "B";
            Assert.Equal("B", await get(true));
            Assert.Equal("B", await get(false));
            web.Gives = "C";
            Assert.Equal("B", await get(true));
            Assert.Equal(3, web.Calls);
            Assert.Equal("C", await get(false));
            web.Gives = null;
            Assert.Equal("C", await get(false));
        }

        [Fact]
        public async Task Base64ToImage_gives_each_load_of_the_image_a_fresh_stream()
        {
            var source = (Xamarin.Forms.StreamImageSource)Convert.ToBase64String(new byte[] { 1, 2, 3 }).Base64ToImage().Source;
            // Each load asks for the stream again; one shared stream would be at its end after the
            // first copy and give no bytes on the second.
            for (var load = 0; load < 2; load++)
            {
                using var stream = await source.Stream(CancellationToken.None);
                var read = new MemoryStream();
                stream.CopyTo(read);
                Assert.Equal(new byte[] { 1, 2, 3 }, read.ToArray());
            }
        }

        [Fact]
        public async Task FeedService_parses_the_items_in_order_and_a_failed_download_gives_null()
        {
            using var server = ParadeService.Start(0, Path.Combine(AppContext.BaseDirectory, "data"));
            ServerSetting.Apply(server.Url);

            var items = await new FeedService().GetFeedItemsAsync(Constants.UrlParadeInfo);

            // Ids are the items' positions in the feed.
            Assert.Equal(new[] { 0, 1, 2 }, items.Select(i => i.Id));
            Assert.Equal("Street Closures on Parade Day", items[1].Title);
            // Image is null for items that have none.
            Assert.Equal(new[] { "https://events-portal.example/images/parade-route.png", null, null }, items.Select(i => i.Image));
            Assert.All(items, i => Assert.Equal(Constants.UrlParadeInfo, i.RssUrl));
            // A path the service does not serve gives null rather than an exception.
            Assert.Null(await new FeedService().GetFeedItemsAsync(server.Url + "/News/rss/category/1335/missing"));
        }
    }
}
