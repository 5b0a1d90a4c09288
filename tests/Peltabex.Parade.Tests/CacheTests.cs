using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ParadeDevice;
using ParadeServer;
using Peltabex.Parade;
using Xunit;

namespace Peltabex.Parade.Tests
{
    public class CacheTests
    {
        [Fact]
        public async Task Route_pins_and_the_parade_information_feed_fetched_from_the_web_are_read_back_with_the_service_stopped()
        {
            var database = new ParadeDatabase(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3"));
            var contest = new ContestEntryManager(new ContestService(), database);
            var feeds = new FeedManager(new FeedService(), database);
            using (var server = ParadeService.Start(0, Path.Combine(AppContext.BaseDirectory, "data")))
            {
                ServerSetting.Apply(server.Url);
                Assert.Equal(6, (await contest.GetPathPins(Constants.RoutePinsId, false)).Count);
                Assert.Equal(3, (await feeds.GetFeedsAsync(Constants.UrlParadeInfo, false)).Count);
            }

            // The service is disposed here, so these pins and items come from the database.
            var pins = await contest.GetPathPins(Constants.RoutePinsId);
            var items = await feeds.GetFeedsAsync(Constants.UrlParadeInfo);

            Assert.Equal(Enumerable.Range(1, 6).Select(n => "route-pin-" + n), pins.Select(p => p.Id).OrderBy(id => id));
            Assert.Equal(new[] { "Parade Route Announced", "Street Closures on Parade Day", "Where to Watch and Warm Up" },
                items.OrderBy(i => i.Id).Select(i => i.Title));
        }
    }
}
