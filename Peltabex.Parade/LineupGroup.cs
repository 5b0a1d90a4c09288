/*
 * Named groups of lineup entries for grouped list display. LineupGroup is itself an observable
 * collection of LineupModel items, so adding or removing entries raises change notifications. Its
 * header text (name, title, description, manager, location) and every LineupModel value are fixed
 * by the constructor and read-only afterwards.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Peltabex.Parade
{
    public class LineupGroup : ObservableCollection<LineupModel>
    {
        public string Name { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public string Manager { get; private set; }
        public string Location { get; private set; }

        /// <summary>
        /// Reads the same stored string as Location under a second name, so the two can never
        /// differ.
        /// </summary>
        public string LocationText => Location;

        public LineupGroup(string name, string title, string description, string manager, string location)
        {
            Name = name;
            Title = title;
            Description = description;
            Manager = manager;
            Location = location;
        }
    }

    public class LineupModel
    {
        public string Name { get; private set; }
        public int Position { get; private set; }
        public string Description { get; private set; }
        public string ShortDescription { get; private set; }
        public ImageSource Logo { get; private set; }

        /// <summary>
        /// False for null, empty or whitespace-only text; for example, a ShortDescription of "  "
        /// gives false.
        /// </summary>
        public bool HasShortDescription => !string.IsNullOrWhiteSpace(ShortDescription);

        public LineupModel(string name, int position, string description, string shortDescription, ImageSource logo)
        {
            Name = name;
            Position = position;
            Description = description;
            ShortDescription = shortDescription;
            Logo = logo;
        }
    }
}
