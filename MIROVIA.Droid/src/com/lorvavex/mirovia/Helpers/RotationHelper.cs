/*
 * Applies the rotation-lock setting to an activity: portrait when locked, otherwise Unspecified so
 * the system picks the orientation.
 */
namespace com.lorvavex.mirovia.Helpers
{
    using Android.App;
    using AndroidX.AppCompat.App;
    using MIROVIA.Core.Common;

    public static class RotationHelper
    {
        public static void SetRotationPreferences(AppCompatActivity view)
        {
            view.RequestedOrientation = (LocalSettingsService.Instance.Settings_Display_LockRotation) ? Android.Content.PM.ScreenOrientation.Portrait : Android.Content.PM.ScreenOrientation.Unspecified;
        }
    }
}
