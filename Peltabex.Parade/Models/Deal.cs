/*
 * Mutable record of one deal: its text, a Guid event id, int group and entry ids, and the image
 * both as a string and as a ready ImageSource.
 */
using System;
using Xamarin.Forms;

namespace Peltabex.Parade.Models
{
    public class Deal
    {
        public string Name { get; set; }

        public string Id { get; set; }

        public Guid EventId { get; set; }

        public int EventGroupId { get; set; }

        public int EventEntryId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Image { get; set; }

        public ImageSource ImgSource { get; set; }
    }
}
