/*
 * Renders one sponsor's detail view by finding an entry in the sponsors event, either by name or
 * by id, and appending to slSponsorInfo a framed header of its logo and contact fields followed by
 * one framed card per deal. Every read of Event fetches the event again, so each of SetSponsor and
 * SetEventEntry triggers one fetch. The remaining handlers move through the navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using branoRo;

namespace Peltabex.Parade
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class SponsorDetailPage : ContentPage
  {
    private branoRo.Models.Event mEvent;
    /// <summary>
    /// The getter runs GetEventAsync on a pool thread and blocks on Result until it finishes,
    /// storing the outcome in mEvent on every read, so the setter's value is replaced by the next
    /// read.
    /// </summary>
    private branoRo.Models.Event Event { get { mEvent = System.Threading.Tasks.Task.Run(() => { return App.ContestManager.GetEventAsync(Constants.SponsorsId, true); }).Result; return mEvent; } set { mEvent = value; } }

    public SponsorDetailPage()
    {
      InitializeComponent();
      BackgroundColor = Color.FromHex("#006600");

      Title = "Parade Sponsor Detail";
    }

    /// <summary>
    /// Looks up the entry by sponsor.Name; if none matches, the page stays unchanged. Nothing is
    /// cleared first, so calling this again appends a second header and deal list below the first.
    /// </summary>
    public void SetSponsor(SponsorModel sponsor)
    {
      branoRo.Models.EventEntry ee = branoRo.Models.EventEntry.GetEventEntry(Event, sponsor.Name);
      if (ee != null)
      {
        CreateHeader(ee);
        foreach (var deal in ee.EventEntryDeals)
        {
          slSponsorInfo.Children.Add(CreateDetail(deal));
        }
      }
    }

    /// <summary>
    /// Same rendering as SetSponsor but keyed by entry id; a missing id leaves the page unchanged.
    /// </summary>
    public void SetEventEntry(int eventEntryId)
    {
      branoRo.Models.EventEntry ee = branoRo.Models.EventEntry.GetEventEntryById(Event, eventEntryId);
      if (ee != null)
      {
        CreateHeader(ee);
        foreach (var deal in ee.EventEntryDeals)
        {
          slSponsorInfo.Children.Add(CreateDetail(deal));
        }
      }
    }

    /// <summary>
    /// Each field is added only when it is not null or whitespace, in the order logo, name,
    /// description, address, phone, email, website, so an entry with only a name yields a frame
    /// holding a single bold green label.
    /// </summary>
    private void CreateHeader(branoRo.Models.EventEntry eventEntry)
    {
      Frame frame = new Frame()
      {
        BorderColor = Color.Black
      };
      StackLayout slHeader = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand,
        Margin = new Thickness(5)
      };

      if (!string.IsNullOrWhiteSpace(eventEntry.Logo))
      {
        // Only the Source of the decoded image is reused, placed in a new Image capped at 50 units
        // high; a null result skips the logo.
        Image img = Utilities.Base64ToImage(eventEntry.Logo);
        if (img != null)
        {
          slHeader.Children.Add(new Image
          {
            Aspect = Aspect.AspectFit,
            HeightRequest = 50,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            Source = img.Source
          });
        }
      }

      if (!string.IsNullOrWhiteSpace(eventEntry.Name))
      {
        slHeader.Children.Add(Utilities.CreateLabel(eventEntry.Name, Color.Green, 20, LayoutOptions.CenterAndExpand, FontAttributes.Bold));
      }
      if (!string.IsNullOrWhiteSpace(eventEntry.Description))
      {
        slHeader.Children.Add(Utilities.CreateLabel(eventEntry.Description, Color.Black));
      }
      if (!string.IsNullOrWhiteSpace(eventEntry.Address))
      {
        slHeader.Children.Add(Utilities.CreateLabel(eventEntry.Address, Color.Black));
      }
      if (!string.IsNullOrWhiteSpace(eventEntry.Phone))
      {
        // The phone and email labels get a tel: or mailto: target built from the raw value, e.g.
        // "555" becomes "tel:555".
        slHeader.Children.Add(Utilities.CreateLabel(eventEntry.Phone, Color.Blue, 16, LayoutOptions.FillAndExpand, FontAttributes.None, $"tel:{eventEntry.Phone}"));
      }
      if (!string.IsNullOrWhiteSpace(eventEntry.Email))
      {
        slHeader.Children.Add(Utilities.CreateLabel(eventEntry.Email, Color.Blue, 16, LayoutOptions.FillAndExpand, FontAttributes.None, $"mailto:{eventEntry.Email}"));
      }
      if (!string.IsNullOrWhiteSpace(eventEntry.Website))
      {
        // The website value is passed through unchanged as its own target.
        slHeader.Children.Add(Utilities.CreateLabel(eventEntry.Website, Color.Blue, 16, LayoutOptions.FillAndExpand, FontAttributes.None, eventEntry.Website));
      }

      frame.Content = slHeader;
      slSponsorInfo.Children.Add(frame);
    }

    /// <summary>
    /// Lays the deal image to the left of a vertical stack holding the title at size 24 and the
    /// description at size 16, each shown only when non-blank.
    /// </summary>
    private Frame CreateDetail(branoRo.Models.EventEntryDeal eventEntryDetail)
    {
      Frame frame = new Frame()
      {
        BorderColor = Color.Black
      };
      StackLayout slContainer = new StackLayout
      {
        Orientation = StackOrientation.Horizontal,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand,
        Margin = new Thickness(0)
      };

      StackLayout slDetail = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand,
      };

      if (!string.IsNullOrWhiteSpace(eventEntryDetail.Image))
      {
        Image img = Utilities.Base64ToImage(eventEntryDetail.Image);
        if (img != null)
        {
          slContainer.Children.Add(new Image
          {
            Aspect = Aspect.AspectFit,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Source = img.Source
          });
        }
      }

      if (!string.IsNullOrWhiteSpace(eventEntryDetail.Title))
      {
        var lbl = Utilities.CreateLabel(eventEntryDetail.Title, Color.Black, 24, LayoutOptions.StartAndExpand);
        // Overrides the vertical option so the title sits at the top of the row instead of being
        // centred beside a taller image.
        lbl.VerticalOptions = LayoutOptions.Start;
        slDetail.Children.Add(lbl);
      }
      if (!string.IsNullOrWhiteSpace(eventEntryDetail.Description))
      {
        var lbl = Utilities.CreateLabel(eventEntryDetail.Description, Color.Black, 16, LayoutOptions.StartAndExpand);
        lbl.VerticalOptions = LayoutOptions.Start;
        slDetail.Children.Add(lbl);
      }

      slContainer.Children.Add(slDetail);
      frame.Content = slContainer;

      return frame;
    }

    async void OnHomeClick(object sender, EventArgs e)
    {
      // Returns to the first page on the stack, dropping this page and any pages above the root.
      await Navigation.PopToRootAsync();
    }

    async void OnLineupClick(object sender, EventArgs e)
    {
      // Each click pushes a fresh page instance onto the stack.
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
