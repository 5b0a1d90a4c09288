/*
 * A map marker row with an auto-numbered id and a non-unique index on MarkerType, so filtering
 * markers by type can use the index.
 */
using SQLite;

namespace branoRo.Models
{
    public class Marker 
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed(Name = "Marker_MarkerType", Unique = false)]
        public Enums.MarkerType MarkerType { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string Description { get; set; }
    }
}
