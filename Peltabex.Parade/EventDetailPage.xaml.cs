/*
 * Shows one parade event on a green page and links to the app's other pages. The caller fills the
 * page through SetEvent or SetCalEvent, which take two different event types but write the same
 * labels and image. The buttons either return to the start of the navigation stack or push a new
 * page onto it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Peltabex.Parade
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EventDetailPage : ContentPage
	{
		public EventDetailPage()
		{
			InitializeComponent();
			// This runs after InitializeComponent, so it replaces any background set in the
			// markup.
			BackgroundColor = Color.FromHex("#006600");
			Title = "Parade Event Detail";
		}
		/// <summary>
		/// Returns false on null and leaves whatever the labels already showed.
		/// </summary>
		public bool SetEvent(EventModel calendarEvent)
		{
			bool bRet = false;
			if (calendarEvent != null)
			{
				string dt = calendarEvent.EventDateStart.ToString("dddd MMMM dd, yyyy");
				// The hh pattern gives a 12-hour clock with a leading zero, so 14:05 shows as
				// "02:05 PM" in an English culture.
				string tm = calendarEvent.EventDateStart.ToString("hh:mm tt");
				lblName.Text = calendarEvent.Name;
				lblDescription.Text = calendarEvent.Description;
				imgEvent.Source = calendarEvent.ImagePath;
				lblDate.Text = dt;
				lblTime.Text = tm;
				lblLocation.Text = calendarEvent.Location;
				bRet = true;
			}
			return bRet;
		}
		/// <summary>
		/// Same as SetEvent, but the start time comes from DateEventStart.
		/// </summary>
		public bool SetCalEvent(branoRo.Models.CalendarEvent calendarEvent)
		{
			bool bRet = false;
			if (calendarEvent != null)
			{
				string dt = calendarEvent.DateEventStart.ToString("dddd MMMM dd, yyyy");
				string tm = calendarEvent.DateEventStart.ToString("hh:mm tt");
				lblName.Text = calendarEvent.Name;
				lblDescription.Text = calendarEvent.Description;
				imgEvent.Source = calendarEvent.ImagePath;
				lblDate.Text = dt;
				lblTime.Text = tm;
				lblLocation.Text = calendarEvent.Location;
				bRet = true;
			}
			return bRet;
		}
		async void OnHomeClick(object sender, EventArgs e)
		{
			await Navigation.PopToRootAsync();
		}
		async void OnLineupClick(object sender, EventArgs e)
		{
			// Each click pushes a new page instance, even if one is already on the stack.
			await Navigation.PushAsync(new LineUpPage());
		}
		async void OnDealsClick(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new DealMasterPage());
		}
		async void OnMapsClick(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new MapPage());
		}
		async void OnMoreClick(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new FlyoutPage());

		}
	}
}
