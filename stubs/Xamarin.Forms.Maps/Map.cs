// Stand-in for the Xamarin.Forms.Maps package (not served here): the map view, its pins and its region.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
    public enum MapType { Street, Satellite, Hybrid }

    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public class Map : View
    {
        public IList<Pin> Pins { get; } = new List<Pin>();

        public MapType MapType { get; set; }

        public bool IsShowingUser { get; set; }

        public bool HasScrollEnabled { get; set; } = true;

        public bool HasZoomEnabled { get; set; } = true;

        /// <summary>
        /// The region the map was last moved to.
        /// </summary>
        public MapSpan LastMoveToRegion { get; private set; }

        /// <summary>
        /// A null span is stored here; Xamarin.Forms.Maps throws ArgumentNullException instead.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
            LastMoveToRegion = mapSpan;
            OnPropertyChanged(nameof(LastMoveToRegion));
        }
    }

    public class Pin
    {
        public PinType Type { get; set; }

        public Position Position { get; set; }

        public string Label { get; set; }

        public string Address { get; set; }

        public event EventHandler Clicked;

        public void SendTap() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public struct Position
    {
        /// <summary>
        /// No clamping here, unlike Xamarin.Forms.Maps, which limits latitude to ±90 and longitude
        /// to ±180.
        /// </summary>
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public struct Distance
    {
        public double Miles { get; private set; }

        public static Distance FromMiles(double miles) => new Distance { Miles = miles };
    }

    public class MapSpan
    {
        public Position Center { get; private set; }

        public Distance Radius { get; private set; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan { Center = center, Radius = radius };
    }
}
