/*
 * Declares an empty string-typed subclass of AvailableValue with no added members.
 */
using MIROVIA.Core.ViewModels.Settings;

namespace MIROVIA.Core.ViewModels.Search
{ 
    public class AvailableRating : AvailableValue<string>
    {
    }
}
