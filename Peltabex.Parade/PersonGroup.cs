/*
 * A named, located group of people for grouped list display. PersonGroup is an observable
 * collection of PersonModel, whose values, including an ImageSource picture, are fixed by the
 * constructor.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Peltabex.Parade
{
    public class PersonGroup : ObservableCollection<PersonModel>
    {
        public string Name { get; private set; }
        public string Location { get; private set; }

        public PersonGroup(string name, string location)
        {
            Name = name;
            Location = location;
        }
    }

    public class PersonModel
    {
        public string Name { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public string ShortDescription { get; private set; }
        public ImageSource Image { get; private set; }

        /// <summary>
        /// False when Title is null, empty or only whitespace, so it flags a person who has no
        /// usable title.
        /// </summary>
        public bool HasTitle => !string.IsNullOrWhiteSpace(Title);

        public PersonModel(string name, string title, string description, string shortDescription, ImageSource image)
        {
            Name = name;
            Title = title;
            Description = description;
            ShortDescription = shortDescription;
            Image = image;
        }
    }
}
