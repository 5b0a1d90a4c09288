/*
 * A SQLite table row for one calendar event, with computed helpers for display.
 */
using SQLite;
using System;

namespace branoRo.Models
{
    [Table("CalendarEvents")]
    public class CalendarEvent
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public string ContestId { get; set; }

        public DateTime DateEventStart { get; set; }

        public string ShortDate { get; set; }

        public DateTime DateEventEnd { get; set; }

        public string Name { get; set; }
        
        public string ShortDescription { get; set; }

        public string Description { get; set; }

        public string Location { get; set; }

        public string ImagePath { get; set; }

        /// <summary>
        /// Gives true only when the text has a non-whitespace character; null, empty and blank all
        /// give false.
        /// </summary>
        public bool HasDescription =>
            !string.IsNullOrWhiteSpace(Description);
        
        public bool HasShortDescription =>
            !string.IsNullOrWhiteSpace(ShortDescription);

        /// <summary>
        /// Uses the current culture's full month name and a zero-padded day, so day 5 renders as
        /// 05. A null ShortDescription interpolates as empty.
        /// </summary>
        public string EventSummary =>
            $"{DateEventStart.ToString("MMMM dd")} {ShortDescription}";
    }
}
