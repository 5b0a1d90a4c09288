/*
 * Loads a contest's calendar events once, at construction, through a blocking call on
 * App.ContestManager. It sorts them by start time, adds display text and an icon path, and exposes
 * them as an observable collection for binding. The private source list keeps the full sorted set,
 * and FilterCommand narrows CalendarEvents against it in place. The item and position commands
 * record the current and previous selection and announce both through PropertyChanged.
 */
using branoRo.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
namespace Peltabex.Parade.ViewModel
{
    public class CalendarEventsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Full sorted set filled once by the constructor; FilterItems treats it as the reference
        /// order for CalendarEvents.
        /// </summary>
        private readonly IList<CalendarEvent> source;
        private List<CalendarEvent> mCalendarEvents;
        public ObservableCollection<CalendarEvent> CalendarEvents { get; private set; }
        public IList<CalendarEvent> EmptyCalendarEvents { get; private set; }
        public CalendarEvent PreviousCalendarEvent { get; set; }
        public CalendarEvent CurrentCalendarEvent { get; set; }
        public CalendarEvent CurrentItem { get; set; }
        public int PreviousPosition { get; set; }
        public int CurrentPosition { get; set; }
        public int Position { get; set; }
        public ICommand FilterCommand
        {
            get { return new Command<string>(FilterItems); }
        }
        public ICommand ItemChangedCommand
        {
            get { return new Command<CalendarEvent>(ItemChanged); }
        }
        public ICommand PositionChangedCommand
        {
            get { return new Command<int>(PositionChanged); }
        }
        public bool IsRefreshing { get; set; }
        private List<CalendarEvent> CalendarEventsList
        {
            get
            {
                // Each read fetches again and waits for the result, passing the inverse of
                // IsRefreshing; IsRefreshing starts false, so the constructor passes true.
                mCalendarEvents = Task.Run(() => App.ContestManager.GetCalendarEvents(Constants.ContestId, !IsRefreshing)).Result;
                return mCalendarEvents;
            }
            set { mCalendarEvents = value; }
        }
        public CalendarEventsViewModel()
        {
            source = new List<CalendarEvent>();
            CreateCalendarEventCollection();
        }
        private void CreateCalendarEventCollection()
        {
            try
            {
                if (CalendarEventsList != null)
                {
                    // The loop reads the field that the null check just filled, so the fetch runs
                    // only once.
                    foreach (var calEvent in mCalendarEvents.OrderBy(e => e.DateEventStart).ToList())
                    {
                        // ShortDescription joins the start time with the description, or with the
                        // location when the description is blank; under an English culture 14:05
                        // gives "2:05PM " plus that text, and a start on day 7 gives ImagePath
                        // icon_event_day_07_time.png.
                        source.Add(new CalendarEvent
                        {
                            Id = calEvent.Id,
                            ContestId = calEvent.ContestId,
                            Name = calEvent.Name,
                            DateEventStart = calEvent.DateEventStart,
                            ShortDate = calEvent.DateEventStart.ToString("d"),
                            DateEventEnd = calEvent.DateEventEnd,
                            Location = calEvent.Location,
                            ShortDescription = calEvent.DateEventStart.ToString("h:mmtt") + " " + (string.IsNullOrWhiteSpace(calEvent.ShortDescription) ? calEvent.Location : calEvent.ShortDescription),
                            Description = calEvent.Description,
                            ImagePath = "icon_event_day_" + calEvent.DateEventStart.Day.ToString("D2") + "_time.png"
                        });
                    }
                }
            }
            catch (Exception)
            {
            }
            // Built outside the try, so CalendarEvents is never null, even when the fetch throws.
            CalendarEvents = new ObservableCollection<CalendarEvent>(source);
        }
        private void FilterItems(string filter)
        {
            // Case-insensitive substring match on Name that keeps source order.
            var list = source.Where(calendarEvent => calendarEvent.Name.ToLower().Contains(filter.ToLower())).ToList();
            // Walking source in order keeps CalendarEvents a subsequence of it, so an item's index
            // in list is its correct slot: with source A,B,C, filtering to A,C removes B, and
            // clearing the filter later reinserts B at index 1.
            foreach (var item in source)
            {
                if (!list.Contains(item))
                {
                    CalendarEvents.Remove(item);
                }
                else if (!CalendarEvents.Contains(item))
                    CalendarEvents.Insert(list.IndexOf(item), item);
            }
        }
        private void ItemChanged(CalendarEvent item)
        {
            // The old current item becomes the previous one before both change notices fire.
            PreviousCalendarEvent = CurrentCalendarEvent;
            CurrentCalendarEvent = item;
            OnPropertyChanged("PreviousCalendarEvent");
            OnPropertyChanged("CurrentCalendarEvent");
        }
        private void PositionChanged(int position)
        {
            PreviousPosition = CurrentPosition;
            CurrentPosition = position;
            OnPropertyChanged("PreviousPosition");
            OnPropertyChanged("CurrentPosition");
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
