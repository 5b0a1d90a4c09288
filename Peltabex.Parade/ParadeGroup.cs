/*
 * Groups parade events, with a name and short name, for grouped lists. ParadeGroup is an
 * observable collection of EventModel, so adding or removing events raises change notifications.
 * Each EventModel is read-only after construction and reports EventDetailPage as its TargetType.
 */
using System;
using System.Collections.ObjectModel;

namespace Peltabex.Parade
{
    public class ParadeGroup : ObservableCollection<EventModel>
    {
        public string Name { get; private set; }

        public string ShortName { get; private set; }

        public ParadeGroup(string name, string shortName)
        {
            Name = name;
            ShortName = shortName;
        }
    }

    public class EventModel
    {
        public string Name { get; private set; }

        public DateTime EventDateStart { get; private set; }

        public DateTime EventDateEnd { get; private set; }

        public string Description { get; private set; }

        public string ShortDescription { get; private set; }

        public string Location { get; private set; }

        public string ImagePath { get; private set; }

        /// <summary>
        /// True only when ShortDescription has at least one non-whitespace character.
        /// </summary>
        public bool HasShortDescription => !string.IsNullOrWhiteSpace(ShortDescription);

        /// <summary>
        /// The same type for every event; it returns the type itself, not a page instance, so
        /// whoever reads it creates any page.
        /// </summary>
        public Type TargetType => typeof(EventDetailPage);

        /// <summary>
        /// Values are stored exactly as given: nothing checks that the end date follows the start
        /// date or that any string is non-null.
        /// </summary>
        public EventModel(string name, DateTime eventDateStart, DateTime eventDateEnd, string description, string shortDescription, string location, string imagePath)
        {
            Name = name;
            EventDateStart = eventDateStart;
            EventDateEnd = eventDateEnd;
            Description = description;
            ShortDescription = shortDescription;
            Location = location;
            ImagePath = imagePath;
        }
    }
}
