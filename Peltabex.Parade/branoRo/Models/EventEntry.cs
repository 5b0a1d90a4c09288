/*
 * Stores one entry within an event group, with its contact and location details and its deals. Two
 * static lookups search an event's in-memory groups for an entry.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace branoRo.Models
{
    [Table("EventEntrys")]
    public class EventEntry
    {
        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// These links to the parent Event and EventGroup are the columns the OneToMany lists on
        /// those types join on when reading or inserting by cascade.
        /// </summary>
        [ForeignKey(typeof(Event))]
        public Guid EventId { get; set; }

        [ForeignKey(typeof(EventGroup))]
        public int EventGroupId { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }

        public string Logo { get; set; }

        public int Position { get; set; }

        public string Description { get; set; }

        public string ShortDescription { get; set; }

        public string VoteCount { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string Address { get; set; }

        public string Website { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public string Fax { get; set; }

        public string Postal { get; set; }

        public string Unit { get; set; }

        public string Street { get; set; }

        public string City { get; set; }

        public string Region { get; set; }

        public string Country { get; set; }

        public bool IsApproved { get; set; }

        public bool IsFeatured { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.CascadeRead | CascadeOperation.CascadeInsert)]
        public List<EventEntryDeal> EventEntryDeals { get; set; } = new List<EventEntryDeal>();

        /// <summary>
        /// Scans groups in order and returns the first entry whose Name matches by case-sensitive
        /// ordinal comparison; a duplicate name resolves to the earliest match. Groups with null
        /// EventEntries are skipped via ?., and a null event, null groups or no match return null.
        /// </summary>
        public static EventEntry GetEventEntry(Event theEvent, string name)
        {
            EventEntry result = null;
            if(theEvent != null && theEvent.EventGroups != null)
            {
                foreach(var group in theEvent.EventGroups)
                {
                    result = group.EventEntries?.Where(w => w.Name == name).FirstOrDefault();
                    // The break matters because result is reassigned on every pass, so a later
                    // group's null would overwrite the match.
                    if (result != null) break;
                }
            }

            return result;
        }

        /// <summary>
        /// Does the same scan keyed by Id. It reads only the lists already loaded, so it finds
        /// nothing unless the event came with its groups and entries.
        /// </summary>
        public static EventEntry GetEventEntryById(Event theEvent, int eventEntryId)
        {
            EventEntry result = null;
            if (theEvent != null && theEvent.EventGroups != null)
            {
                foreach (var group in theEvent.EventGroups)
                {
                    result = group.EventEntries?.Where(w => w.Id == eventEntryId).FirstOrDefault();
                    if (result != null) break;
                }
            }

            return result;
        }
    }
}
