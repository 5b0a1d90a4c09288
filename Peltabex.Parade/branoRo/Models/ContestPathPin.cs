/*
 * A SQLite row for one route pin, keyed by a string id and ordered by SeqGroup and SeqPin. Its
 * coordinates are decimal, unlike the double used by Marker and EventEntry.
 */
using SQLite;

namespace branoRo.Models
{
    [Table("ContestPathPins")]
    public class ContestPathPin
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string ContestRoutePathId { get; set; }

        public string ContestId { get; set; }

        public string ContestGroupId { get; set; }

        public decimal Latitude { get; set; }

        public decimal Longitude { get; set; }

        public int SeqGroup { get; set; }

        public int SeqPin { get; set; }
    }
}
