/*
 * Tests ParadeDatabase directly: saving a nested event tree and reading it back, and saving four
 * kinds of lists at once from several threads. The assembly attribute below turns off parallel
 * runs of test collections in the whole test assembly, so tests that change process-wide state,
 * such as the HOME variable or the app's service address, run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using branoRo.Models;
using Peltabex.Parade.Models;
using Peltabex.Parade;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Peltabex.Parade.Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// Every call gives a new file under a fresh GUID name, so no rows carry over between
        /// tests.
        /// </summary>
        static ParadeDatabase NewDatabase() =>
            new ParadeDatabase(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3"));

        [Fact]
        public void SaveEvent_then_GetEvent_reads_the_whole_tree_and_an_unknown_id_gives_null()
        {
            var database = NewDatabase();
            var id = Guid.NewGuid();
            // One event with two groups, three entries and one deal; the deal is built without
            // EventId or EventEntryId.
            database.SaveEvent(new Event
            {
                Id = id,
                Name = "Sponsors",
                EventGroups = new List<EventGroup>
                {
                    new EventGroup { Id = 1, Name = "Gold", EventEntries = new List<EventEntry>
                    {
                        new EventEntry { Id = 10, Name = "Bakery", EventEntryDeals = new List<EventEntryDeal> { new EventEntryDeal { Id = "d1", Title = "Cookie" } } },
                        new EventEntry { Id = 11, Name = "Hardware" },
                    } },
                    new EventGroup { Id = 2, Name = "Silver", EventEntries = new List<EventEntry> { new EventEntry { Id = 12, Name = "Diner" } } },
                },
            });

            var read = database.GetEvent(id);

            Assert.Equal("Sponsors", read.Name);
            Assert.Equal(new[] { "Gold", "Silver" }, read.EventGroups.OrderBy(g => g.Id).Select(g => g.Name));
            var gold = read.EventGroups.Single(g => g.Id == 1);
            Assert.Equal(new[] { "Bakery", "Hardware" }, gold.EventEntries.OrderBy(e => e.Id).Select(e => e.Name));
            var deal = gold.EventEntries.Single(e => e.Id == 10).EventEntryDeals.Single();
            // The read deal carries its event's id and its entry's id 10, so SaveEvent fills these
            // links from the parents it was saved under.
            Assert.Equal(("Cookie", id, 10), (deal.Title, deal.EventId, deal.EventEntryId));
            // An id never saved gives null rather than throwing.
            Assert.Null(database.GetEvent(Guid.NewGuid()));
        }

        [Fact]
        public void Lists_saved_at_once_from_several_threads_all_land()
        {
            var database = NewDatabase();
            // Each round saves lists of count items of all four kinds in parallel and expects
            // exactly count of each back. Calendar events get new GUIDs every round, so round 3
            // finding 3, not 1+2+3=6, shows that a save leaves none of the earlier rounds' events
            // behind. Feeds, pins and markers reuse ids 0 to count-1 each round.
            for (var count = 1; count <= 30; count++)
            {
                var items = Enumerable.Range(0, count).ToList();
                Parallel.Invoke(
                    () => database.SaveFeeds(items.Select(i => new RssFeedItem { Id = i, RssUrl = "feed" }).ToList()),
                    () => database.SavePathPins(items.Select(i => new ContestPathPin { Id = "pin" + i, ContestRoutePathId = "route" }).ToList()),
                    () => database.SaveMarkers(items.Select(i => new Marker { Id = i, MarkerType = Enums.MarkerType.PortaPotty }).ToList()),
                    () => database.SaveEvents(items.Select(i => new CalendarEvent { Id = Guid.NewGuid(), ContestId = "contest" }).ToList()));

                Assert.Equal(new[] { count, count, count, count }, new[] { database.GetFeeds("feed").Count, database.GetPathPins("route").Count,
                    database.GetMarkers(Enums.MarkerType.PortaPotty).Count, database.GetEvents("contest").Count });
            }
        }
    }
}
