/*
 * Holds the enums for settings: season collapsing, date format, home navigation, tracking target,
 * set-as-seen behaviour and font size.
 */
namespace MIROVIA.Core.ViewModels.Settings
{
    public enum SeasonCollapsingMode
    {
        Never,
        IfFullySeen,
        IfFullySeenOrNotNextToSee,
        Always
    }

    public enum DateFormatting
    {
        UnitedState,
        France
    }

    public enum HomeNavigationSystem
    {
        Responsive,
        BottomBar,
        Tabs
    }

    public enum TrackingTarget
    {
        Collection,
        Watchlist,
        Both
    }

    /// <summary>
    /// AskUserEachTime differs from the other members because it fixes no date and leaves the
    /// choice to the user each time.
    /// </summary>
    public enum SetAsSeenAction
    { 
        SetAsSeenAtCurrentDate,
        SetAsSeenAtAiredDate,
        SetAsSeenAtAGivenDate,
        AskUserEachTime
    }

    /// <summary>
    /// The members run from smallest to largest size, so their numeric values rise with the size.
    /// </summary>
    public enum MiroviaFontSize
    {
        ExtraSmall,
        Small,
        Normal,
        Big,
        Bigger
    }
}
