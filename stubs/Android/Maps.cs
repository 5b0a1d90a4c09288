// Stand-in for Google Play Services maps and Xamarin.Forms.Maps.Android (not to be had here): a map
// that keeps the markers and lines put on it, and the Forms map renderer base.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using PhoneStandIn;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Android.Gms.Maps.Model
{
    public class LatLng
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    /// <summary>
    /// A drawable resource id, or a default marker of a hue.
    /// </summary>
    public class BitmapDescriptor
    {
        public int ResourceId { get; internal set; }

        public float? Hue { get; internal set; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor { ResourceId = resourceId };

        public static BitmapDescriptor DefaultMarker(float hue) => new BitmapDescriptor { Hue = hue };
    }

    public class MarkerOptions
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }
        public string Snippet { get; private set; }
        public BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
    }

    public class Marker
    {
        internal GoogleMap Map;

        internal Marker(GoogleMap map, MarkerOptions options)
        {
            Map = map;
            Position = options.Position;
            Title = options.Title;
            Snippet = options.Snippet;
            Icon = options.Icon;
        }

        public LatLng Position { get; }
        public string Title { get; set; }
        public string Snippet { get; set; }
        public BitmapDescriptor Icon { get; }
        public bool IsInfoWindowShown { get; private set; }

        public void Remove() => Map.Markers.Remove(this);
        /// <summary>
        /// Only sets a flag and draws nothing, unlike Google Maps, which opens the marker's info
        /// window.
        /// </summary>
        public void ShowInfoWindow() => IsInfoWindowShown = true;
        public void HideInfoWindow() => IsInfoWindowShown = false;
    }

    public class PolylineOptions
    {
        public List<LatLng> Points { get; } = new List<LatLng>();
        public int Color { get; private set; }

        public PolylineOptions InvokeColor(int color) { Color = color; return this; }
        public PolylineOptions Add(LatLng point) { Points.Add(point); return this; }
    }

    public class Polyline : IDisposable
    {
        internal GoogleMap Map;

        internal Polyline(GoogleMap map, PolylineOptions options)
        {
            Map = map;
            Points = new List<LatLng>(options.Points);
            Color = options.Color;
        }

        public IList<LatLng> Points { get; }
        public int Color { get; }

        public void Remove() => Map.Polylines.Remove(this);
        public void Dispose() { }
    }
}

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class UiSettings
    {
        public bool CompassEnabled { get; set; }
        public bool MapToolbarEnabled { get; set; }
        public bool MyLocationButtonEnabled { get; set; }
        public bool ScrollGesturesEnabled { get; set; }
        public bool ZoomControlsEnabled { get; set; }
        public bool ZoomGesturesEnabled { get; set; }
    }

    /// <summary>
    /// Keeps what is on it, in the order it was added; the phone raises its click events.
    /// </summary>
    public class GoogleMap
    {
        public UiSettings UiSettings { get; } = new UiSettings();
        public bool MyLocationEnabled { get; set; }
        /// <summary>
        /// These lists exist only in this stub; the Google Maps GoogleMap offers no collection of
        /// its markers or polylines.
        /// </summary>
        public List<Marker> Markers { get; } = new List<Marker>();
        public List<Polyline> Polylines { get; } = new List<Polyline>();

        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;
        public event EventHandler<MarkerClickEventArgs> MarkerClick;
        public event EventHandler<MapClickEventArgs> MapClick;

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, options);
            Markers.Add(marker);
            return marker;
        }

        public Polyline AddPolyline(PolylineOptions options)
        {
            var polyline = new Polyline(this, options);
            Polylines.Add(polyline);
            return polyline;
        }

        internal void SendInfoWindowClick(Marker marker) => InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(marker));
        internal void SendMarkerClick(Marker marker) => MarkerClick?.Invoke(this, new MarkerClickEventArgs(false, marker));
        internal void SendMapClick(LatLng point) => MapClick?.Invoke(this, new MapClickEventArgs(point));

        public class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker) { Marker = marker; }
            public Marker Marker { get; }
        }

        public class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(bool handled, Marker marker) { Handled = handled; Marker = marker; }
            public bool Handled { get; set; }
            public Marker Marker { get; }
        }

        public class MapClickEventArgs : EventArgs
        {
            public MapClickEventArgs(LatLng point) { Point = point; }
            public LatLng Point { get; }
        }
    }

    public class MapView
    {
        public MapView(Context context)
        {
        }

        internal GoogleMap Map { get; } = new GoogleMap();

        /// <summary>
        /// Answers on the main thread once the current work is done, as the real map does.
        /// </summary>
        public void GetMapAsync(IOnMapReadyCallback callback) => Phone.Current.Post(() => callback.OnMapReady(Map));
    }
}

namespace Xamarin.Forms.Maps.Android
{
    public class MapRenderer : IVisualElementRenderer, IOnMapReadyCallback
    {
        public MapRenderer(Context context)
        {
            Context = context;
        }

        protected Context Context { get; }

        public Map Element { get; private set; }

        protected Map Map => Element;

        public MapView Control { get; private set; }

        protected GoogleMap NativeMap { get; private set; }

        internal GoogleMap GoogleMap => NativeMap;

        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
                oldElement.PropertyChanged -= OnElementPropertyChanged;

            Element = (Map)element;
            if (Element != null)
                Element.PropertyChanged += OnElementPropertyChanged;

            OnElementChanged(new ElementChangedEventArgs<Map>(oldElement, Element));
        }

        /// <summary>
        /// Only creates the MapView; the Forms map renderer also calls GetMapAsync at this point.
        /// Under this stub, NativeMap stays null until a subclass calls Control.GetMapAsync itself.
        /// </summary>
        protected virtual void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            if (e.NewElement != null && Control == null)
                Control = new MapView(Context);
        }

        /// <summary>
        /// Empty here, whereas the Forms map renderer reacts to map property changes such as the
        /// map type.
        /// </summary>
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Only stores the native map. The Forms renderer also applies the map's settings and adds
        /// the Forms Pins as markers, so here only the markers a subclass adds appear.
        /// </summary>
        protected virtual void OnMapReady(GoogleMap map) => NativeMap = map;

        void IOnMapReadyCallback.OnMapReady(GoogleMap googleMap) => OnMapReady(googleMap);
    }
}
