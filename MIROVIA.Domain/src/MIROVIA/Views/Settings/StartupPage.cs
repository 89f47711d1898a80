/*
 * Choices of the app's opening section, numbered implicitly from Shows = 0.
 */
namespace MIROVIA.Views.Settings
{
    public enum StartupPage
    {
        Shows,
        Calendar,
        History,
        Discover,
        Stats
    }
}
