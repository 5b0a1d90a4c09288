/*
 * Shows a green "Parade Deals" page whose buttons pop back to the root page or push the lineup,
 * map or flyout page, and whose tapped list cells open a sponsor detail page for the selected
 * deal.
 */
using Peltabex.Parade.Models;
using Peltabex.Parade.ViewModel;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Peltabex.Parade
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DealMasterPage : ContentPage
	{
		public bool IsRefreshing { get; set; }

		public DealMasterPage()
		{
			InitializeComponent();

			BackgroundColor = Color.FromHex ("#006600");

			Title = "Parade Deals";
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		async void OnHomeClick(object sender, EventArgs e)
		{
			await Navigation.PopToRootAsync ();
		}

		async void OnLineupClick(object sender, EventArgs e)
		{
			await Navigation.PushAsync (new LineUpPage());
		}

		async void OnMapsClick(object sender, EventArgs e)
		{
			await Navigation.PushAsync (new MapPage());
		}

		async void OnMoreClick(object sender, EventArgs e)
		{
			await Navigation.PushAsync (new FlyoutPage());
		}

		protected async void OnViewCellTapped(object sender, EventArgs e)
		{
			// The tapped cell's Parent is cast to ListView, so each cell must sit directly in a
			// ListView.
			var lv = (ListView)(sender as ViewCell).Parent;

			var deal = lv.SelectedItem as Deal;

			var newPage = new SponsorDetailPage();
			// The event entry is set before the push, so the detail page has it when it appears.
			newPage.SetEventEntry(deal.EventEntryId);

			await Navigation.PushAsync(newPage);
		}
	}
}
