/*
 * Settable title, description and image text, plus a flag for showing the image.
 */
namespace Peltabex.Parade
{
    public class InfoViewModel
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string Image { get; set; }

        public bool ShowImage { get; set; }
    }
}
