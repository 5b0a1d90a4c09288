/*
 * Fetches RSS feed items once at construction through a blocking call on App.FeedManager. It
 * copies each item into a new one with an image flag and exposes the copies as an observable
 * collection for binding.
 */
using Peltabex.Parade.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
namespace Peltabex.Parade.ViewModel
{
    public class NewsItemsViewModel : INotifyPropertyChanged
    {
        private readonly IList<RssFeedItem> source;
        private List<RssFeedItem> mItems;
        public ObservableCollection<RssFeedItem> RssFeedItems { get; private set; }

        public bool IsRefreshing { get; set; }
        private List<RssFeedItem> Items
        {
            get
            {
                // Each read fetches again and waits for the result, passing the inverse of
                // IsRefreshing.
                mItems = Task.Run(() => App.FeedManager.GetFeedsAsync(Constants.UrlParadeInfo, !this.IsRefreshing)).Result;
                return mItems;
            }
            set { mItems = value; }
        }
        public NewsItemsViewModel()
        {
            source = new List<RssFeedItem>();
            CreateNewsItemsCollection();
        }

        private void CreateNewsItemsCollection()
        {
            try
            {
                if (Items != null)
                {
                    // Items keep the feed's order; the loop reads the field the null check already
                    // filled, which avoids a second fetch.
                    foreach (var item in mItems.ToList())
                    {
                        // ShowImage is true only when Image has non-whitespace text.
                        source.Add(new RssFeedItem()
                                   {
                                       Title = item.Title,
                                       PublishDate = item.PublishDate,
                                       Description = item.Description,
                                       Image = item.Image,
                                       ShowImage = (!string.IsNullOrWhiteSpace(item.Image))
                                   });
                    }
                }
            }
            catch (Exception)
            {
            }
            // Built after the try, so RssFeedItems is empty rather than null when the fetch fails,
            // and it holds any items copied before an exception.
            RssFeedItems = new ObservableCollection<RssFeedItem>(source);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
