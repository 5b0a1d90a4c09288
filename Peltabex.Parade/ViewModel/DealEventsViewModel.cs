/*
 * Loads a single event at construction through a blocking call on App.ContestManager. It flattens
 * the event's groups, entries and deals into one observable Deals list for binding. Each deal
 * carries its entry's name and an image source decoded from base64 text. The private dealSource
 * keeps the full list so that FilterItems can narrow Deals in place by title.
 */
using branoRo.Models;
using Peltabex.Parade.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Peltabex.Parade.ViewModel
{
    public class DealEventsViewModel : INotifyPropertyChanged
    {
        private readonly IList<Deal> dealSource;
        private Event mEvent;
        public ObservableCollection<Deal> Deals { get; private set; }
        public bool IsRefreshing { get; set; }
        private Event Event
        {
            get
            {
                // Each read fetches again; the build step reads the field after the null check, so
                // only one fetch runs.
                mEvent = Task.Run(() => App.ContestManager.GetEventAsync(Constants.SponsorsId, !IsRefreshing)).Result;
                return mEvent;
            }
            set { mEvent = value; }
        }
        public DealEventsViewModel()
        {
            dealSource = new List<Deal>();
            CreateAllDealEventCollection();
        }
        private void CreateAllDealEventCollection()
        {
            try
            {
                if (Event != null)
                {
                    foreach (var eventGroup in mEvent.EventGroups)
                    {
                        // Groups keep their stored order while entries within each group are
                        // sorted by Position, so deals appear group by group, then entry by entry.
                        foreach (var eventEntry in eventGroup.EventEntries.OrderBy(o => o.Position).ToList())
                        {
                            foreach (var deal in eventEntry.EventEntryDeals)
                            {
                                // Name comes from the entry, not the deal; ImgSource stays null
                                // for an empty Image and also when Base64ToImage returns null.
                                dealSource.Add(new Deal
                                        {
                                            Name = eventEntry.Name,
                                            Id = deal.Id,
                                            EventId = deal.EventId,
                                            EventGroupId = deal.EventGroupId,
                                            EventEntryId = deal.EventEntryId,
                                            Title = deal.Title,
                                            Description = deal.Description,
                                            Image = deal.Image,
                                            ImgSource = String.IsNullOrEmpty(deal.Image) ? null : Utilities.Base64ToImage(deal.Image)?.Source
                                        });
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // This is built outside the try, so Deals is never null. A throw stops loading but
            // keeps the deals added so far; an image that fails to decode leaves its deal without one.
            Deals = new ObservableCollection<Deal>(dealSource);
        }
        private void FilterItems(string filter)
        {
            // Matches Title case-insensitively; walking dealSource in order keeps Deals a
            // subsequence of it, so list.IndexOf gives each reinserted match its correct slot.
            var list = dealSource.Where(dealEvent => dealEvent.Title.ToLower().Contains(filter.ToLower())).ToList();
            foreach (var item in dealSource)
            {
                if (!list.Contains(item))
                {
                    Deals.Remove(item);
                }
                else if (!Deals.Contains(item))
                    Deals.Insert(list.IndexOf(item), item);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the caller's member name when no name is passed.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
