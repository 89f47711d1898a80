/*
 * Holds a pull-to-refresh confirmation hook whose body is empty.
 */
namespace com.lorvavex.mirovia.Helpers
{
    public class VibrationService
    {
        public static void ConfirmPullToRefresh()
        {
        }
    }
}
