// Stand-in for the UnifiedMap package (not served here): the view model App sets as its binding context.
namespace UnifiedMap
{
    public class UnifiedMapViewModel
    {
    }
}
