#region Using

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using branoRo.Models;
using static branoRo.Models.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using FontAttributes = Xamarin.Forms.FontAttributes;
using MapType = Xamarin.Forms.Maps.MapType;
using Position = Xamarin.Forms.Maps.Position;

#endregion

namespace Peltabex.Parade
{
	/// <summary>
	/// The map page.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MapPage : ContentPage
	{
		#region Private Properties

		/// <summary>
		/// Gets or sets the event.
		/// </summary>
		/// <value>The event.</value>
		private Event Event 
		{ 
			get 
			{ 
				mEvent = Task.Run (() => App.ContestManager.GetEventAsync(Constants.SponsorsId, true)).Result; 
				return mEvent;
			}
			set 
			{
				mEvent = value;
			}
		}

		/// <summary>
		/// Gets or sets the route path pins.
		/// </summary>
		/// <value>The route path pins.</value>
		private List<ContestPathPin> RoutePathPins 
		{ 
			get 
			{
				mRoutePathPins = Task.Run(() => App.ContestManager.GetPathPins (Constants.RoutePinsId, true)).Result; 
				return mRoutePathPins;
			}
			set 
			{
				mRoutePathPins = value;
			}
		}

		/// <summary>
		/// Gets or sets the lineup path pins.
		/// </summary>
		/// <value>The lineup path pins.</value>
		private List<ContestPathPin> LineupPathPins 
		{ 
			get 
			{
				mLineupPathPins = Task.Run(() => App.ContestManager.GetPathPins (Constants.LineupPinsId, true)).Result; 
				return mLineupPathPins;
			}
			set 
			{
				mLineupPathPins = value;
			}
		}

		/// <summary>
		/// Gets or sets the porta potty markers.
		/// </summary>
		/// <value>The porta potty markers.</value>
		private List<Marker> PortaPottyMarkers 
		{ 
			get 
			{
				mPortaPottyMarkers = Task.Run(() => App.ContestManager.GetMarkers(MarkerType.PortaPotty, Constants.PortaPottyMarkersId, true)).Result; 
				return mPortaPottyMarkers;
			}
			set 
			{
				mPortaPottyMarkers = value;
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Peltabex.Parade.MapPage"/> class.
		/// </summary>
		public MapPage()
		{
			mCurrentLabelName = string.Empty;
			mMapParade = new ParadeRouteMap {
					MapType = MapType.Street,
					IsShowingUser = true,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Center = new Position(43.157342, -77.604375)
			};

			InitializeComponent ();
			BackgroundColor = Color.FromHex ("#006600");
			Title = "Parade Map";
		}
		#endregion

		#region Overriden Methods

		/// <summary>
		/// Raises the appearing event.
		/// </summary>
		[Obsolete]
		protected async override void OnAppearing()
		{
			base.OnAppearing ();
			await LoadPage ();
		}

		/// <summary>
		/// Loads the page.
		/// </summary>
		[Obsolete]
		private async Task LoadPage()
		{
			try
			{
				ResizeScrollView (-1);
				slMap.Children.Add (mMapParade);

				RoutePathPins = await App.ContestManager.GetPathPins (Constants.RoutePinsId, false);
				UpdateMap ("ROUTE");
			}
			catch (Exception)
			{

			}
		}
		#endregion

		#region Update Markers and Lines
		/// <summary>
		/// Updates the parade route.
		/// </summary>
		[Obsolete]
		private void UpdateParadeRoute()
		{
			var coordinates = new List<Position>();

			if (RoutePathPins != null)
			{
				var count = 1;
				
				var paradePins = new List<ParadePin>();
				foreach (var pin in mRoutePathPins.OrderBy(p => p.SeqPin))
				{
					coordinates.Add(new Position((double)pin.Latitude, (double)pin.Longitude));

					if (count == 1)
					{
						paradePins.Add(GetParadePin(pin, "ParadeStart", "Pararde Start", "", "", "", PinType.Place, 0f, MarkerType.Start));
					}
					else if (count == mRoutePathPins.Count)
					{
						paradePins.Add(GetParadePin(pin, "ParadeEnd", "Pararde End", "", "", "", PinType.Place, 0f, MarkerType.End));
					}
					count++;
				}
				mMapParade.Markers = paradePins;
			}
			else
			{
				mMapParade.Markers = null;
			}

			mMapParade.RouteCoordinates = coordinates;
			mMapParade.LineUpCoordinates = null;
		}

		/// <summary>
		/// Updates the lineup route.
		/// </summary>
		private void UpdateLineupRoute()
		{
			var coordinates = new List<Position>();

			if (LineupPathPins != null)
			{
				var indexGroup = 0;
				var indexPin = 0;
				var pathPins = mLineupPathPins.OrderBy (g => g.SeqGroup).ThenBy (p => p.SeqPin).ToList();

				if (pathPins != null && pathPins.Count > 0) {
					var currentGroup = pathPins [0].SeqGroup;
					for (; indexGroup < pathPins.Count; indexGroup++) {
						var pin = pathPins [indexGroup];

						// Error check, connect last step in group to the prior groups last step
						if (currentGroup != pin.SeqGroup) {
							for (var x = 1; x < indexPin; x++) {
								var pinLast = pathPins [indexGroup - 1 - x];
								coordinates.Add (new Position ((double)pinLast.Latitude, (double)pinLast.Longitude));
							}
						}

						coordinates.Add (new Position ((double)pin.Latitude, (double)pin.Longitude));
						indexPin = pin.SeqPin;
						currentGroup = pin.SeqGroup;
					}
				}
			}

			mMapParade.LineUpCoordinates = coordinates;
			mMapParade.Markers = null;
			mMapParade.RouteCoordinates = null;
		}

		/// <summary>
		/// Updates the porta potty markers.
		/// </summary>
		[Obsolete]
		private void UpdatePortaPottyMarkers()
		{
			var paradePins = new List<ParadePin>();

			if (PortaPottyMarkers != null)
			{
				var count = 1;
				foreach (var pin in mPortaPottyMarkers)
				{
					if (pin.Latitude != 0 && pin.Longitude != 0)
					{
						paradePins.Add(GetParadePin(new Position(pin.Latitude, pin.Longitude), string.Format("PortaPotty{0}", count++), "Porta Potty", pin.Description, string.Empty, pin.Description, PinType.Place, 120f, pin.MarkerType));
					}
				}
			}

			mMapParade.Markers = paradePins;
			mMapParade.RouteCoordinates = null;
			mMapParade.LineUpCoordinates = null;
		}

		/// <summary>
		/// Updates the sponsor markers.
		/// </summary>
		[Obsolete]
		private void UpdateSponsorMarkers()
		{
			var paradePins = new List<ParadePin>();
			if (Event != null)
			{
				foreach (var group in mEvent.EventGroups) 
				{
					foreach (var entry in group.EventEntries) {
						if (entry.Latitude != 0 && entry.Longitude != 0) {
							paradePins.Add (GetParadePin (new Position (entry.Latitude, entry.Longitude), entry.Id.ToString (), entry.Name, entry.Description, entry.Website, "", PinType.Place, 30f, MarkerType.Sponsor));
						}
					}
				}
			}

			mMapParade.Markers = paradePins;
			mMapParade.RouteCoordinates = null;
			mMapParade.LineUpCoordinates = null;
		}

		/// <summary>
		/// Updates the deal markers.
		/// </summary>
		[Obsolete]
		private void UpdateDealMarkers()
		{
			// Add markers for businesses with deals
			var paradePins = new List<ParadePin>();
			if (Event != null)
			{
				foreach (var group in mEvent.EventGroups) 
				{
					foreach (var entry in group.EventEntries){
						
						if (entry.EventEntryDeals.Count > 0) {
							
							var entryId = entry.Id.ToString ();
							var pin = paradePins.Where (w => w.Id == entryId).FirstOrDefault ();
							
							if (pin == null) {
								if (entry.Latitude != 0 && entry.Longitude != 0) {
									paradePins.Add (GetParadePin (new Position (entry.Latitude, entry.Longitude), entryId, entry.Name, entry.Description, entry.Website, "Click here for deals", PinType.Place, 300f, MarkerType.Deal));
								}
							}
						}
					}
				}
			}

			mMapParade.Markers = paradePins;
			mMapParade.RouteCoordinates = null;
			mMapParade.LineUpCoordinates = null;
		}
		#endregion

		#region Button Events
		/// <summary>
		/// Label clicked.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		[Obsolete]
		private void LabelClicked(object sender, EventArgs e)
		{
			var text = ((Label)sender).Text.ToUpper();
			UpdateMap(text);
		}

		/// <summary>
		/// Frames the clicked.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		[Obsolete]
		private void FrameClicked(object sender, EventArgs e)
		{
			var text = ((Label)((Frame)sender).Content).Text.ToUpper ();
			UpdateMap(text);
		}

		/// <summary>
		/// Pin the clicked.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		[Obsolete]
		private void PinClicked(object sender, EventArgs e)
		{
			try
			{
				var pin = (Pin)sender;

				// Map was clicked close the info window if open
				if (pin.Label == "MAP_CLICK")
				{
					UpdateMap(mCurrentLabelName, false);
				}
				else if (mSelectedPin != pin)
				{
					mSelectedPin = pin;
					MoveToRoute(pin.Position, mMapParade.DistanceFromCenter);
					UpdateScrollView(mSelectedPin);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Updates the map.
		/// </summary>
		/// <param name="labelName">Label name.</param>
		/// <param name="isButtonClick">If set to <c>true</c> is button click.</param>
		[Obsolete]
			private void UpdateMap(string labelName, Boolean isButtonClick = true)
		{
			// Need to set button click to false when we are just trying to refresh the map
			if ((isButtonClick && mCurrentLabelName != labelName) || !isButtonClick)
			{
				var miles = labelName == "PLACES" || labelName == "DEALS" ? 20d : mMapParade.DistanceFromCenter;

				CloseInfo();

				if (mCurrentLabelName != labelName)
				{
					mCurrentLabelName = labelName;

					mMapParade.Pins.Clear();

					// Turn off the buttons
					frmRoute.BackgroundColor = Color.LightGray;
					frmLineup.BackgroundColor = Color.LightGray;
					frmPotties.BackgroundColor = Color.LightGray;
					frmPlaces.BackgroundColor = Color.LightGray;
					frmDeals.BackgroundColor = Color.LightGray;

					lblRoute.TextColor = Color.Black;
					lblLineup.TextColor = Color.Black;
					lblPotties.TextColor = Color.Black;
					lblPlaces.TextColor = Color.Black;
					lblDeals.TextColor = Color.Black;

					switch (labelName)
					{
						case "ROUTE":
							frmRoute.BackgroundColor = Color.DimGray;
							lblRoute.TextColor = Color.White;
							UpdateParadeRoute();
							break;
						case "LINEUP":
							frmLineup.BackgroundColor = Color.DimGray;
							lblLineup.TextColor = Color.White;
							UpdateLineupRoute();
							break;
						case "POTTIES":
							frmPotties.BackgroundColor = Color.DimGray;
							lblPotties.TextColor = Color.White;
							UpdatePortaPottyMarkers();
							break;
						case "PLACES":
							frmPlaces.BackgroundColor = Color.DimGray;
							lblPlaces.TextColor = Color.White;
							UpdateSponsorMarkers();
							break;
						case "DEALS":
							frmDeals.BackgroundColor = Color.DimGray;
							lblDeals.TextColor = Color.White;
							UpdateDealMarkers();
							break;
					}
				}
				MoveToRoute(mMapParade.Center, miles);
			}
		}

		/// <summary>
		/// Moves to route.
		/// </summary>
		/// <param name="position">Position.</param>
		/// <param name="distanceFromCenter">Distance from center.</param>
		private void MoveToRoute(Position position, double distanceFromCenter)
		{
			mMapParade.MoveToRegion(MapSpan.FromCenterAndRadius (position, Distance.FromMiles (distanceFromCenter)));
		}
		#endregion

		#region Utilities 

		/// <summary>
		/// Gets the parade pin.
		/// </summary>
		/// <returns>The parade pin.</returns>
		/// <param name="pathPoint">Path point.</param>
		/// <param name="id">Identifier.</param>
		/// <param name="label">Label.</param>
		/// <param name="description">Description.</param>
		/// <param name="url">URL.</param>
		/// <param name="address">Address.</param>
		/// <param name="pinType">Pin type.</param>
		/// <param name="markerColor">Marker color.</param>
		/// <param name="markerType">Marker type.</param>
		/// <param name="model">Model.</param>
		[Obsolete]
		private ParadePin GetParadePin(ContestPathPin pathPoint, string id = "", string label = "", string description = "", string url = "", string address = "", PinType pinType = PinType.Place, float markerColor = 0, MarkerType markerType = MarkerType.None, Object model = null)
		{
			return GetParadePin(new Position((double)pathPoint.Latitude, (double)pathPoint.Longitude), id, label, description, url, address, pinType, markerColor, markerType, model);
		}

		/// <summary>
		/// Gets the parade pin.
		/// </summary>
		/// <returns>The parade pin.</returns>
		/// <param name="position">Position.</param>
		/// <param name="id">Identifier.</param>
		/// <param name="label">Label.</param>
		/// <param name="description">Description.</param>
		/// <param name="url">URL.</param>
		/// <param name="address">Address.</param>
		/// <param name="pinType">Pin type.</param>
		/// <param name="markerColor">Marker color.</param>
		/// <param name="markerType">Marker type.</param>
		/// <param name="model">Model.</param>
		[Obsolete]
		private ParadePin GetParadePin(Position position, string id = "", string label = "", string description = "", string url = "", string address = "", PinType pinType = PinType.Place, float markerColor = 0, MarkerType markerType = MarkerType.None, Object model = null)
		{
			var pin = new Pin {
				Type = PinType.Place,
				Position = position,
				Label = label,
				Address =  address
			};

			pin.Clicked += PinClicked;

			return new ParadePin() { Id = id, Pin = pin, Description = description, Url = url, MarkerColor = markerColor, MarkerType = markerType, Model = model};
		}

		#endregion

		#region Update ScrollView
		/// <summary>
		/// Updates the scroll view.
		/// </summary>
		/// <param name="pin">Pin.</param>
		private void UpdateScrollView(Pin pin)
		{
			var eventEntry = EventEntry.GetEventEntry(mEvent, pin.Label);
			if (eventEntry != null)
			{
				slSponsorInfo.Children.Clear();
				CreateHeader(eventEntry);

				// Process each deal for eventEntry
				foreach (var deal in eventEntry.EventEntryDeals)
					slSponsorInfo.Children.Add(CreateDetail(deal));

				ResizeScrollView(Height / 2);
			}
		}

		/// <summary>
		/// Resizes the scroll view.
		/// </summary>
		/// <param name="heightRequest">Height request.</param>
		private void ResizeScrollView(double heightRequest)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				mMapParade.HeightRequest = heightRequest;
				slMap.HeightRequest = heightRequest;
				svSponsorInfo.HeightRequest = heightRequest;
				slMap.ForceLayout();
				slSponsorInfo.ForceLayout();
				svSponsorInfo.ForceLayout();
				ForceLayout();
			});
		}

		/// <summary>
		/// Creates the header.
		/// </summary>
		/// <param name="eventEntry">Event entry.</param>
		private void CreateHeader(EventEntry eventEntry)
		{
			var frame = new Frame { BorderColor = Color.Black };
			var stackMain = new StackLayout 
			{ 
				Orientation = StackOrientation.Vertical, 
				HorizontalOptions = LayoutOptions.FillAndExpand, 
				VerticalOptions = LayoutOptions.FillAndExpand, 
				Margin = new Thickness(5)
			};

			if (!String.IsNullOrWhiteSpace (eventEntry.Logo))
			{
				var image = eventEntry.Logo.Base64ToImage();
				if (image != null)
					stackMain.Children.Add(new Image { Aspect = Aspect.AspectFit, HeightRequest = 50, HorizontalOptions = LayoutOptions.CenterAndExpand, Source = image.Source });
			}

			if (!String.IsNullOrWhiteSpace (eventEntry.Name)) { stackMain.Children.Add (Utilities.CreateLabel(eventEntry.Name, Color.Green, 20, LayoutOptions.CenterAndExpand, FontAttributes.Bold)); }
			if (!String.IsNullOrWhiteSpace (eventEntry.Address)) { stackMain.Children.Add (Utilities.CreateLabel(eventEntry.Address, Color.Black, 16, LayoutOptions.FillAndExpand, FontAttributes.None)); }
			if (!String.IsNullOrWhiteSpace (eventEntry.Phone)) { stackMain.Children.Add (Utilities.CreateLabel (eventEntry.Phone, Color.Blue, 16, LayoutOptions.FillAndExpand, FontAttributes.None, "tel:" + eventEntry.Phone)); }
			if (!String.IsNullOrWhiteSpace (eventEntry.Email)) { stackMain.Children.Add (Utilities.CreateLabel (eventEntry.Email, Color.Blue, 16, LayoutOptions.FillAndExpand, FontAttributes.None, "mailto:" + eventEntry.Email)); }
			if (!String.IsNullOrWhiteSpace (eventEntry.Website)) { stackMain.Children.Add (Utilities.CreateLabel (eventEntry.Website, Color.Blue, 16, LayoutOptions.FillAndExpand, FontAttributes.None, eventEntry.Website)); }

			frame.Content = stackMain;
			slSponsorInfo.Children.Add(frame);
		}

		/// <summary>
		/// Creates the detail.
		/// </summary>
		/// <returns>The detail.</returns>
		/// <param name="eventEntryDetail">Event entry detail.</param>
		private Frame CreateDetail(EventEntryDeal eventEntryDetail)
		{
			var frame = new Frame { BorderColor = Color.Black };
			var stackMain = new StackLayout 
			{ 
				Orientation = StackOrientation.Horizontal, 
				HorizontalOptions = LayoutOptions.FillAndExpand, 
				VerticalOptions = LayoutOptions.FillAndExpand, 
				Margin = new Thickness(0) 
			};

			var stackDetail = new StackLayout 
			{ 
				Orientation = StackOrientation.Vertical, 
				HorizontalOptions = LayoutOptions.FillAndExpand, 
				VerticalOptions = LayoutOptions.FillAndExpand 
			};

			if (!String.IsNullOrWhiteSpace (eventEntryDetail.Image))
			{
				var image = eventEntryDetail.Image.Base64ToImage();
				if (image != null)
					stackMain.Children.Add(new Image { Aspect = Aspect.AspectFit, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Source = image.Source });
			}

			if (!String.IsNullOrWhiteSpace (eventEntryDetail.Title)) 
			{
				var label = Utilities.CreateLabel(eventEntryDetail.Title, Color.Black, 24, LayoutOptions.StartAndExpand);
				label.VerticalOptions = LayoutOptions.Start;
				stackDetail.Children.Add (label); 
			}

			if (!String.IsNullOrWhiteSpace (eventEntryDetail.Description)) 
			{
				var label = Utilities.CreateLabel(eventEntryDetail.Description, Color.Black, 16, LayoutOptions.StartAndExpand);
				label.VerticalOptions = LayoutOptions.Start;
				stackDetail.Children.Add (label); 
			}
			stackMain.Children.Add(stackDetail);

			frame.Content = stackMain;

			return frame;
		}

		/// <summary>
		/// Closes the info.
		/// </summary>
		private void CloseInfo()
		{
			mSelectedPin = null;
			slSponsorInfo.Children.Clear();
			ResizeScrollView (-1);
		}
		#endregion


		#region Private Variables
		/// <summary>
		/// The name of the current label.
		/// </summary>
		string mCurrentLabelName;

		/// <summary>
		/// The selected pin.
		/// </summary>
		Pin mSelectedPin;

		/// <summary>
		/// The event for Parade Sponsors.
		/// </summary>
		Event mEvent;

		/// <summary>
		/// The route path pins.
		/// </summary>
		List<ContestPathPin> mRoutePathPins;

		/// <summary>
		/// The lineup path pins.
		/// </summary>
		List<ContestPathPin> mLineupPathPins;

		/// <summary>
		/// The porta potty markers.
		/// </summary>
		List<Marker> mPortaPottyMarkers;

		/// <summary>
		/// The map parade.
		/// </summary>
		ParadeRouteMap mMapParade;

		#endregion
	}
}
