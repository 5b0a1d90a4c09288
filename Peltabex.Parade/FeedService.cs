using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Diagnostics;
using Peltabex.Parade.Models;

namespace Peltabex.Parade
{
	/// <summary>
	/// Gets and parses (filters) the RSS feed
	/// </summary>
	public class FeedService : IFeedService
	{
		string _url;
		public List<RssFeedItem> FeedItemsList { get; private set; }

		HttpClient _client;

		public FeedService ()
		{
			FeedItemsList = new List<RssFeedItem>();
			_client = new HttpClient ();
			// Responses over 256000 bytes throw, and the URL overload's catch turns that into a
			// null result.
			_client.MaxResponseContentBufferSize = 256000; 
		}

		/// <summary>
		/// Overload the GetFeedItemsAsync and pass the specified URL.
		/// </summary>
		public async Task<List<RssFeedItem>> GetFeedItemsAsync (string url)
		{
			var temp = new List<RssFeedItem>();
			_url = url;   // Save it in a class member so we can populate the objects later.
			try 
			{
				var rssUrl = _url;
                _client = new HttpClient ();
                _client.MaxResponseContentBufferSize = 256000; 
				var response = await _client.GetStringAsync(rssUrl);
				temp.Clear ();
				foreach (var item in await ParseFeed (response))
				{
					temp.Add (item);
				}
			}
			catch (Exception ex) {
				Debug.WriteLine (@"ERROR {0}", ex.Message);	
				temp = null;
			}
			return temp;
		}

		/// <summary>
		/// Gets the Info feed items async.
		/// </summary>
		/// <returns>The feed items async.</returns>
        public async Task<List<RssFeedItem>> GetFeedItemsAsync ()
        {

			try 
			{
				var rssUrl = Constants.UrlInfoFeed;
				var response = await _client.GetStringAsync(rssUrl);
				// Cleared only after the download succeeds, so a failed download returns the
				// previous items. A parse error comes after this, so it returns an empty list.
				FeedItemsList.Clear ();
				foreach (var item in await ParseFeed (response))
				{
					FeedItemsList.Add (item);
				}
			}
			catch (Exception ex) {
				Debug.WriteLine (@"ERROR {0}", ex.Message);	
			}
			// Every call returns this same list instance, which the next call clears and refills.
			return FeedItemsList;
        }

		/// <summary>
		/// Parses the feed.
		/// </summary>
		/// <returns>The feed.</returns>
		/// <param name="rss">Rss.</param>
		async Task<List<RssFeedItem>> ParseFeed(string rss)
		{
			var rssData = await Task.Run(() =>
				{
                    var data = XDocument.Parse(rss);
					int id = 0;
					var items = new List<RssFeedItem>();
					RssFeedItem item = null;

                    foreach(var element in
						data.Descendants("item"))
					{
                        item = new RssFeedItem();
						// Ids restart at 0 for each parse.
						item.Id = id++;
                        item.Description = (string)element.Element("description");
						item.Title = (string)element.Element ("title");
						item.Link = (string)element.Element ("link");
						item.PublishDate = (string)element.Element ("pubDate");
                        item.Category = (string)element.Element ("category");
						// RssUrl comes from the last GetFeedItemsAsync(url) call. The info feed
						// overload never sets _url, so its items carry that earlier address, or
						// null.
						item.RssUrl = this._url;
						// Without an enclosure, Image stays null.
						if( element.Element ("enclosure") != null)
							item.Image = (string)element.Element ("enclosure").Attribute ("url");
                        items.Add(item);
                    }
                    
                    return items;
                });

				return rssData;
        }
	}
}
