/*
 * One feed item as a SQLite row with Id as primary key, so no two stored items share an Id; the
 * publish date is kept as plain text.
 */
using SQLite;

namespace Peltabex.Parade.Models
{
    public class RssFeedItem
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Link { get; set; }

        public string PublishDate { get; set; }

        public string Category { get; set; }

        public string RssUrl { get; set; }

        public string Image { get; set; }

        public bool ShowImage { get; set; }
    }
}
