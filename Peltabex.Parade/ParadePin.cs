/*
 * Pairs a Forms map Pin with its id, text, url, a float marker colour, its marker type and an
 * untyped Model object.
 */
using Xamarin.Forms.Maps;
using static branoRo.Models.Enums;

namespace Peltabex.Parade
{
    public class ParadePin
    {
        public string Id { get; set; }

        public Pin Pin { get; set; }

        public string Description { get; set; }

        public string Url { get; set; }

        public float MarkerColor { get; set; }

        public MarkerType MarkerType { get; set; }

        public object Model { get; set; }
    }
}
