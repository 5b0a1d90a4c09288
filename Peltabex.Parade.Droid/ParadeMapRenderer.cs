/*
 * Draws a ParadeRouteMap on Android's Google map: a route polyline, a lineup polyline and
 * custom-icon markers built from the Forms map's ParadePin list. Drawing happens once the native
 * map is ready, and again when the RouteCoordinates, LineUpCoordinates or Markers property
 * changes. Each redraw first removes the native line or markers kept in the fields. Marker,
 * info-window and map clicks become taps on the matching Forms Pin, and a map click is marked by a
 * temporary label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;

using Peltabex.Parade;
using Peltabex.Parade.Droid;
using static branoRo.Models.Enums;

using static Android.Gms.Maps.GoogleMap;
using Android.App;

[assembly: ExportRenderer(typeof(ParadeRouteMap), typeof(ParadeMapRenderer))]

namespace Peltabex.Parade.Droid
{

    public class ParadeMapRenderer : MapRenderer
    {
        /// <summary>
        /// Typed Forms element, set in OnElementChanged; null until an element arrives.
        /// </summary>
        ParadeRouteMap mMap;
        /// <summary>
        /// Last marker clicked, or whose info window was clicked; a later map click hides its
        /// window and sends a tap for it.
        /// </summary>
        Marker mSelectedMarker;
        Polyline mPolylineRoute, mPolylineLineup;
        /// <summary>
        /// Native markers now on the map, kept so the next update can remove them; null when none
        /// were added.
        /// </summary>
        List<Marker> mCurrentMarkers;

        public ParadeMapRenderer(Android.Content.Context context) : base(context)
        {
        }

        /// <summary>
        /// NativeMap exists only from here on, so event handlers are attached here; UI settings
        /// copy the Forms map's flags, and what the Forms map already holds is drawn.
        /// </summary>
        protected override void OnMapReady(GoogleMap googleMap)
        {
            try
            {
               
              base.OnMapReady(googleMap);

                // These handlers are detached in OnElementChanged when an old element is replaced.
                googleMap.InfoWindowClick += OnInfoWindowClick;
                googleMap.MarkerClick += OnMarkerClick;
                googleMap.MapClick += OnMapClick;

              googleMap.UiSettings.ScrollGesturesEnabled = Map.HasScrollEnabled;
              // One flag drives both the zoom buttons and the zoom gestures.
              googleMap.UiSettings.ZoomControlsEnabled = googleMap.UiSettings.ZoomGesturesEnabled = Map.HasZoomEnabled;
              googleMap.MyLocationEnabled = googleMap.UiSettings.MyLocationButtonEnabled = Map.IsShowingUser;

              googleMap.UiSettings.CompassEnabled = true;
              googleMap.UiSettings.MapToolbarEnabled = true;

                // Lines and markers set before the map was ready are drawn now.
                UpdateParadeRoute();
                UpdateLineup();
                // If mMap.Markers is null, UpdateMarkers only clears what is already drawn.
                UpdateMarkers(mMap.Markers);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Draws the route only while IsRouteSet is false and then sets it to true, so later calls
        /// do nothing until the flag is false again.
        /// </summary>
        void UpdateParadeRoute()
        {
            if (mMap != null && !mMap.IsRouteSet)
            {
                // Runs when there is a route to draw or an old line to clear; null coordinates
                // with an old line only remove that line.
                if (mMap.RouteCoordinates != null || mPolylineRoute != null)
                {
                  mPolylineRoute = UpdatePolyLine(mMap.RouteCoordinates, 0x66FF0000, mPolylineRoute);
                    mMap.IsRouteSet = true;
                }
            }
        }

        /// <summary>
        /// Unlike the route, the lineup is redrawn on every call, replacing the previous line.
        /// </summary>
        void UpdateLineup()
        {
            if (mMap != null)
            {
                if (mMap.LineUpCoordinates != null || mPolylineLineup != null)
                {
                    mPolylineLineup = UpdatePolyLine(mMap.LineUpCoordinates, 0x66008000, mPolylineLineup);
                }
            }
        }

        /// <summary>
        /// Removes and disposes the old polyline, then builds a new one from the positions in
        /// order. It returns null when positions is null, so the caller stores null and the next
        /// call skips removal. An empty list still adds a polyline with no points.
        /// </summary>
        Polyline UpdatePolyLine(List<Position> positions, int color, Polyline polyline)
        {
            Polyline result = null;

            if (polyline != null)
            {
                polyline.Remove();
                polyline.Dispose();
            }

            if (positions != null)
            {
                var polylineOption = new PolylineOptions();
                polylineOption.InvokeColor(color);

                foreach (Position position in positions)
                {
                    polylineOption.Add(new LatLng(position.Latitude,position.Longitude));
                }
                result = NativeMap.AddPolyline(polylineOption);
            }

            return result;
        }

        /// <summary>
        /// Replaces every native marker. The old ones are removed first, then one marker is added
        /// per pin, with its icon and its Description as the snippet. A null or empty list adds
        /// nothing.
        /// </summary>
        void UpdateMarkers(List<ParadePin> paradePins)
        {
            RemoveMarkers();

            if ((paradePins != null) && (paradePins.Count > 0))
            {
              mCurrentMarkers = new List<Marker>();

                foreach (ParadePin paradePin in paradePins)
                {
                    var markerOptions = CreateMarker(paradePin.Pin, GetBitmapDescriptor(paradePin), paradePin.Description);
                    mCurrentMarkers.Add(NativeMap.AddMarker(markerOptions));
                }
            }
        }

        void RemoveMarkers()
        {
            // There is nothing to remove when the map isn't ready or no markers were added.
            if ( (NativeMap == null) || (mCurrentMarkers == null) )  { return; }

            if (mCurrentMarkers != null)
            {
                foreach (Marker marker in mCurrentMarkers)
                {
                    marker.Remove();
                }
                mCurrentMarkers = null;
            }
        }

        /// <summary>
        /// Maps a native marker back to its ParadePin. Titles containing "Potty" are matched by
        /// snippet against Description, and all others by title against Pin.Label. The first match
        /// wins, and null is returned when nothing matches or when mMap or its Markers is null.
        /// </summary>
        ParadePin GetCustomPin(Marker marker)
        {
            ParadePin pin = null;

            if (marker.Title.Contains("Potty") )
            {
                pin = mMap?.Markers?.Where(w => w.Description == marker.Snippet).FirstOrDefault();
            }
            else
            {
                pin = mMap?.Markers?.Where(w => w.Pin.Label == marker?.Title).FirstOrDefault();
            }

            return pin;
        }


        /// <summary>
        /// Picks a drawable per MarkerType. Any other type gets the default pin tinted with
        /// MarkerColor as a hue when MarkerColor is above 0. Otherwise, or if an exception is
        /// thrown, null is returned and passed on as the icon.
        /// </summary>
        BitmapDescriptor GetBitmapDescriptor(ParadePin paradePin)
        {
            BitmapDescriptor result = null;

            try
            {
                switch (paradePin.MarkerType)
                {
                    case MarkerType.EyeContest:
                        result = BitmapDescriptorFactory.FromResource(Resource.Drawable.marker_eyecontest); break;
                    case MarkerType.PortaPotty:
                        result = BitmapDescriptorFactory.FromResource(Resource.Drawable.marker_potty); break;
                    case MarkerType.Start: case MarkerType.End:
                        result = BitmapDescriptorFactory.FromResource(Resource.Drawable.marker_startend); break;
                    case MarkerType.Markers:
                        result = BitmapDescriptorFactory.FromResource(Resource.Drawable.marker_markers); break;
                    case MarkerType.Blocks:
                        result = BitmapDescriptorFactory.FromResource(Resource.Drawable.marker_blocks); break;
                    default:
                        if (paradePin.MarkerColor > 0) { result = BitmapDescriptorFactory.DefaultMarker(paradePin.MarkerColor); }
                        break;
                }
            }
            catch (Exception ex)
            {

            }

            return result;
        }

        /// <summary>
        /// The title and snippet set here are what GetCustomPin later matches on.
        /// </summary>
        MarkerOptions CreateMarker(Pin pin, BitmapDescriptor bitmapDescriptor, string description = "")
        {
            var markerOptions = new MarkerOptions();
            markerOptions.SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude)); /*position*/
            markerOptions.SetTitle(pin.Label);
            markerOptions.SetSnippet(description);
            markerOptions.SetIcon(bitmapDescriptor);
            return markerOptions;
        }

        /// <summary>
        /// Raises the tap of the Forms pin behind a native marker. For a map click the label is
        /// "MAP_CLICK" during the SendTap call, and the original label is put back afterwards.
        /// </summary>
        void SendTap(Marker marker, bool isOnMapClick = false)
        {
            if (mMap.Markers != null)
            {
                var customPin = GetCustomPin(marker);

                if (customPin?.Pin != null)
                {
                    string label = customPin.Pin.Label;

                    if (isOnMapClick)
                    {
                        customPin.Pin.Label = "MAP_CLICK";
                    }

                    customPin.Pin.SendTap();
                    customPin.Pin.Label = label;
                }
            }
        }

        /// <summary>
        /// When an element is replaced, its handlers come off NativeMap. For a new element, the
        /// typed reference is stored, and GetMapAsync leads to OnMapReady, where the handlers are
        /// attached and drawing happens.
        /// </summary>
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Maps.Map> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                NativeMap.InfoWindowClick -= OnInfoWindowClick;
                NativeMap.MarkerClick -= OnMarkerClick;
                NativeMap.MapClick -= OnMapClick;
            }

            if (e.NewElement != null)
            {
                mMap = (ParadeRouteMap)e.NewElement;
                Control.GetMapAsync(this);
            }
        }


        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Changes that arrive before the native map is ready are ignored; OnMapReady draws the
            // current state then.
            if ((Element == null) || (Control == null ) || (NativeMap == null)) { return;  }

            // Property names are matched as plain strings against the ParadeRouteMap property
            // names.
            if (e.PropertyName == "RouteCoordinates")
            {
                UpdateParadeRoute();
            }

            if (e.PropertyName == "LineUpCoordinates")
            {
                UpdateLineup();
            }

            if (e.PropertyName == "Markers")
            {
                UpdateMarkers(mMap.Markers);
            }
        }

        void OnInfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            mSelectedMarker = e.Marker;
            SendTap(mSelectedMarker, false);
        }

        void OnMarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            mSelectedMarker = e.Marker;
            // The info window is shown before the tap, so it is open while tap handlers run.
            mSelectedMarker.ShowInfoWindow();
            SendTap(mSelectedMarker, false);
        }

        void OnMapClick(object sender, GoogleMap.MapClickEventArgs e)
        {
            // mSelectedMarker is not cleared here, so each later map click hides that marker's
            // window and taps it again.
            if (mSelectedMarker != null)
            {
                mSelectedMarker.HideInfoWindow();
                SendTap(mSelectedMarker, true);
            }
        }
    }
}
