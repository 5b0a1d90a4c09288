/*
 * Sponsors grouped for list display. SponsorGroup is an observable collection of SponsorModel with
 * a name and a short name. Each SponsorModel holds contact and address fields plus a logo, all set
 * once through the constructor and read-only afterwards.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Peltabex.Parade
{
    public class SponsorGroup : ObservableCollection<SponsorModel>
    {
        public string Name { get; private set; }

        public string ShortName { get; private set; }

        public SponsorGroup(string name, string shortName)
        {
            Name = name;
            ShortName = shortName;
        }
    }

    public class SponsorModel
    {
        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string ShortDescription { get; private set; }
        /// <summary>
        /// Kept as its own string beside unit, street, city, region, postal and country; nothing
        /// builds it from those parts or checks it against them.
        /// </summary>
        public string Address { get; private set; }
        public string Website { get; private set; }
        public string Email { get; private set; }
        public string Phone { get; private set; }
        public string Fax { get; private set; }
        public string Postal { get; private set; }
        public string Unit { get; private set; }
        public string Street { get; private set; }
        public string City { get; private set; }
        public string Region { get; private set; }
        public string Country { get; private set; }
        public ImageSource Logo { get; private set; }

        /// <summary>
        /// Every sponsor reports SponsorDetailPage; the type itself is returned, not an instance.
        /// </summary>
        public Type TargetType => typeof(SponsorDetailPage);

        /// <summary>
        /// Fifteen strings come first and the logo comes last, all by position. Because those
        /// fifteen share a type, swapped arguments compile and go unnoticed. Nothing is checked, so
        /// null values are stored as they are.
        /// </summary>
        public SponsorModel(string id, string name, string description, string shortDescription, string address, string website, string email, string phone,
                            string fax, string postal, string unit, string street, string city, string region, string country, ImageSource logo)
        {
            Id = id;
            Name = name;
            Description = description;
            ShortDescription = shortDescription;
            Address = address;
            Website = website;
            Email = email;
            Phone = phone;
            Fax = fax;
            Postal = postal;
            Unit = unit;
            Street = street;
            City = city;
            Region = region;
            Country = country;
            Logo = logo;
        }
    }
}
