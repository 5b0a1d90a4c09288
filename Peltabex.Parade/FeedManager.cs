/*
 * Supplies RSS feed items for a URL by combining a local database cache with a remote feed
 * service. GetFeedsAsync reads the cache first unless told not to, calls the service when the
 * cache gives nothing, and falls back to the cache when the service returns null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Peltabex.Parade.Models;

namespace Peltabex.Parade
{
    public class FeedManager
    {
        readonly IFeedService mFeedService;
        readonly ParadeDatabase mDatabase;
        public FeedManager(IFeedService service, ParadeDatabase database)
        {
            mFeedService = service;
            mDatabase = database;
        }

        public async Task<List<RssFeedItem>> GetFeedsAsync(string url , bool checkLocalDb = true)
        {
            List<RssFeedItem> feedItemList = null;

            try
            {
                if (checkLocalDb)
                {
                    feedItemList = mDatabase.GetFeeds(url);

                }
                // An empty list counts as a miss just like null, so a cached but empty feed still
                // leads to a network fetch.
                if (feedItemList == null || feedItemList.Count == 0)
                {
                    feedItemList = await mFeedService.GetFeedItemsAsync(url);
                    // A null from the service reads the database even when checkLocalDb was false,
                    // and fetched items are saved only on that false path.
                    if (feedItemList == null)
                        feedItemList = mDatabase.GetFeeds(url);
                    else if (!checkLocalDb)
                        mDatabase.SaveFeeds(feedItemList);
                
                }

            }
            catch (Exception ex)
            {
            }
            // After a caught exception, this returns whatever was assigned before the throw, which
            // may be null.
            return feedItemList;
        }
   }
}
