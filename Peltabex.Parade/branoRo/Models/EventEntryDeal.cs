/*
 * A row for one deal offered by an entry, keyed by a string id. It carries foreign keys to its
 * event, group and entry, and EventEntry's deal list joins on the EventEntryId column.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace branoRo.Models
{
    [Table("EventEntryDeals")]
    public class EventEntryDeal
    {
        [PrimaryKey]
        public string Id { get; set; }

        [ForeignKey(typeof(Event))]
        public Guid EventId { get; set; }

        [ForeignKey(typeof(EventGroup))]
        public int EventGroupId { get; set; }

        [ForeignKey(typeof(EventEntry))]
        public int EventEntryId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Image { get; set; }
    }
}
