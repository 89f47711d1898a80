/*
 * Pairs a display label with a home group type, and persists each group's collapsed state in the
 * "HomeShowGroupSettings" settings store, keyed by the group type's name.
 */
using MIROVIA.Core.Common;

namespace MIROVIA.Core.ViewModels.Home
{
    public class HomeShowGroup
    {
        public HomeShowGroup(string label, HomeShowGroupType showGroupType)
        {
            Label = label;
            ShowGroupType = showGroupType;
        }

        // Display label
        public string Label { get; set; }

        // Corresponding show type
        public HomeShowGroupType ShowGroupType { get; set; }

        /// <summary>
        /// The setter always writes the stored value, but the getter reports false whenever
        /// collapsing is disabled, so stored states return once the option is enabled again. The
        /// key is "IsCollapsed_" plus the enum name ("G" format), for example
        /// "IsCollapsed_ShowToStartWatching", and an absent key reads as false.
        /// </summary>
        public bool IsCollapsed
        {
            get
            {
                // If the user has allowed home page group collapsing
                if (!LocalSettingsService.Instance.Settings_Display_AllowHomeGroupCollapsing)
                {
                    return false;
                }

                return Plugin.Settings.CrossSettings.Current.GetValueOrDefault("IsCollapsed_" + ShowGroupType.ToString("G"), false, "HomeShowGroupSettings");
            }
            set
            {
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("IsCollapsed_" + ShowGroupType.ToString("G"), value, "HomeShowGroupSettings");
            }
        }
    }
}
