/*
 * Explicit numbers fix each marker category's stored integer, so renumbering would misread
 * existing rows.
 */
namespace branoRo.Models
{
    public class Enums
    {
        public enum MarkerType
        {
            None = 0,
            PortaPotty = 1,
            Sponsor = 2,
            Deal = 3,
            Start = 4,
            End = 5,
            EyeContest = 6,
            Markers = 7,
            Blocks = 8
        }
    }
}
