using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace Peltabex.Parade
{
    /// <summary>
    /// The parade map: the platform renderer draws Markers, RouteCoordinates and LineUpCoordinates
    /// when their PropertyChanged arrives under exactly these names.
    /// </summary>
    public class ParadeRouteMap : Map
    {
        List<ParadePin> mMarkers;
        List<Position> mRouteCoordinates, mLineUpCoordinates;

        public Position Center { get; set; }

        /// <summary>
        /// The radius in miles the map zooms to around a position.
        /// </summary>
        public double DistanceFromCenter { get; set; } = 1d;

        public bool IsRouteSet { get; set; }

        public List<ParadePin> Markers
        {
            get { return mMarkers; }
            set { mMarkers = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Setting the route clears IsRouteSet, so the renderer draws the new route.
        /// </summary>
        public List<Position> RouteCoordinates
        {
            get { return mRouteCoordinates; }
            set { mRouteCoordinates = value; IsRouteSet = false; OnPropertyChanged(); }
        }

        public List<Position> LineUpCoordinates
        {
            get { return mLineUpCoordinates; }
            set { mLineUpCoordinates = value; OnPropertyChanged(); }
        }
    }
}
