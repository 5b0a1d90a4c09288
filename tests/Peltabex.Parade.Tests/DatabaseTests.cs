using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using branoRo.Models;
using Peltabex.Parade;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Peltabex.Parade.Tests
{
    public class DatabaseTests
    {
        static ParadeDatabase NewDatabase() =>
            new ParadeDatabase(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3"));

        [Fact]
        public void SaveEvent_then_GetEvent_reads_the_whole_tree_and_an_unknown_id_gives_null()
        {
            var database = NewDatabase();
            var id = Guid.NewGuid();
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
            Assert.Equal(("Cookie", id, 10), (deal.Title, deal.EventId, deal.EventEntryId));
            Assert.Null(database.GetEvent(Guid.NewGuid()));
        }
    }
}
