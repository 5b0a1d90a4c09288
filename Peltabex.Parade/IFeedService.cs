/*
 * Loads a list of RSS feed items, asynchronously, from a given url.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Peltabex.Parade.Models;

namespace Peltabex.Parade
{
    public interface IFeedService
    {
        Task<List<RssFeedItem>> GetFeedItemsAsync(string url);
    }
}
