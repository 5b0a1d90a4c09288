/*
 * A row for one group within an event, linked by EventId and owning its entries through a
 * cascading one-to-many list.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;

namespace branoRo.Models
{
    [Table("EventGroups")]
    public class EventGroup
    {
        [PrimaryKey]
       public int Id { get; set; }

        [ForeignKey(typeof(Event))]
        public Guid EventId { get; set; }

        public string Position { get; set; }

        /// <summary>
        /// Position is stored as text. "12" gives 12, while null, blank or non-numeric text such as
        /// "3a" gives 0 and so ranks with any group whose position is 0.
        /// </summary>
        public int ViewOrder => int.TryParse(Position, out var pos) ? pos : 0;

        public string Name { get; set; }

        public string Manager { get; set; }

        public string Location { get; set; }

        public string Description { get; set; }

        public string ShortDescription { get; set; }

        public int Level { get; set; }

        public string ImagePath { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.CascadeRead | CascadeOperation.CascadeInsert)]
        public List<EventEntry> EventEntries { get; set; }
    }
}
