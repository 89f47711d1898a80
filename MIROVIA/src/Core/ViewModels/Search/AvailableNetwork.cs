/*
 * Specializes AvailableValue for string values, adding no members of its own.
 */
using MIROVIA.Core.ViewModels.Settings;

namespace MIROVIA.Core.ViewModels.Search {
    public class AvailableNetwork : AvailableValue<string> {
    }
}
