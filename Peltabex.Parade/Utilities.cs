using System;
using System.IO;
using Xamarin.Forms;

namespace Peltabex.Parade
{
    /// <summary>
    /// Helpers shared by the pages
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Converts a base64 string to an Image, returns null when the string is empty or invalid
        /// </summary>
        /// <param name="base64String"></param>
        /// <returns></returns>
        public static Image Base64ToImage(this string base64String)
        {
            Image image = null;
            try
            {
                if (!string.IsNullOrWhiteSpace(base64String))
                {
                    var bytes = Convert.FromBase64String(base64String);
                    image = new Image
                    {
                        Source = ImageSource.FromStream(() => new MemoryStream(bytes))
                    };
                }
            }
            catch (Exception)
            {
            }

            return image;
        }

        /// <summary>
        /// Creates a Label, which opens the uri when tapped if one is given
        /// </summary>
        /// <param name="text"></param>
        /// <param name="color"></param>
        /// <param name="fontSize"></param>
        /// <param name="horizontalOptions"></param>
        /// <param name="fontAttributes"></param>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static Label CreateLabel(string text, Color color, double fontSize = 16, LayoutOptions horizontalOptions = default(LayoutOptions), FontAttributes fontAttributes = FontAttributes.None, string uri = "")
        {
            var label = new Label
            {
                Text = text,
                TextColor = color,
                HorizontalOptions = horizontalOptions,
                FontSize = fontSize,
                FontAttributes = fontAttributes
            };

            if (!string.IsNullOrWhiteSpace(uri))
            {
                label.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() => Device.OpenUri(Uri.TryCreate(uri, UriKind.Absolute, out var link) ? link : new Uri("http://" + uri)))
                });
            }

            return label;
        }
    }
}
