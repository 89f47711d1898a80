using Android.App;
using MIROVIA.Core.Common;

namespace MIROVIA.Droid.UI.Infra;

/// <summary>
/// Resource ids that follow the user's theme (light or dark) and accent colour. Read from the
/// settings on each call, so a change shows on the next screen built.
/// </summary>
public static class ThemeHelper
{
    private const string AccentColorPrefix = "accent_";

    private static bool IsLightTheme => LocalSettingsService.Instance.UI_IsLightThemeSelected;

    public static int SelectedTheme => IsLightTheme ? Resource.Style.AppTheme_Light : Resource.Style.AppTheme_Dark;

    /// <summary>
    /// The colour resource of the selected accent (UI_SelectedFontColor, "#RRGGBB"); the default
    /// accent when the stored code has no resource.
    /// </summary>
    public static int SelectedColor
    {
        get
        {
            var hexa = LocalSettingsService.Instance.UI_SelectedFontColor?.TrimStart('#').ToUpperInvariant();
            var context = Application.Context;
            var id = string.IsNullOrEmpty(hexa) || context == null
                ? 0
                : context.Resources.GetIdentifier(AccentColorPrefix + hexa, "color", context.PackageName);
            return id != 0 ? id : Resource.Color.accent_32DF8A;
        }
    }

    public static int BackgroundPlaceHolder => IsLightTheme ? Resource.Drawable.placeholder : Resource.Drawable.placeholderBlack;

    public static int WidePlaceholder => IsLightTheme ? Resource.Drawable.placeholder_wide : Resource.Drawable.placeholder_wide_black;

    public static int MoreActionDrawable => IsLightTheme ? Resource.Drawable.more_action_black : Resource.Drawable.more_action_white;

    /// <summary>
    /// What each screen does first: the selected theme, full screen as the settings say, and the
    /// screen's view sent to the analytics.
    /// </summary>
    public static void PrepareScreen(Activity activity, string viewName)
    {
        activity.SetTheme(SelectedTheme);

        if (LocalSettingsService.Instance.Various_DisplayAppInFullscreen)
        {
            activity.Window?.AddFlags(Android.Views.WindowManagerFlags.Fullscreen);
        }
        else
        {
            activity.Window?.ClearFlags(Android.Views.WindowManagerFlags.Fullscreen);
        }

        try
        {
            MIROVIA.Helpers.IOC.ServiceLocatorMirovia.AnalyticsService.SendView(viewName);
        }
        catch (System.Exception e)
        {
            e.WriteLineIfDebuggerAttached();
        }
    }

    /// <summary>
    /// The screen's toolbar as its action bar, with the up button and its title in the bold font.
    /// </summary>
    public static void PrepareToolbar(AndroidX.AppCompat.App.AppCompatActivity activity, int toolbarId)
    {
        var toolbar = activity.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(toolbarId);
        activity.SetSupportActionBar(toolbar);
        activity.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

        int offsetY = (int)(-14f * ((Android.Content.Res.Resources.System?.DisplayMetrics?.Density ?? 1f) / 3.5f));

        for (int i = 0; i < toolbar.ChildCount; i++)
        {
            if (toolbar.GetChildAt(i) is Android.Widget.TextView tv)
            {
                tv.Typeface = BoldTypeFacedTextView.BoldTypeface.Value;
                tv.SetTextSize(Android.Util.ComplexUnitType.Px, tv.TextSize * BoldTypeFacedTextView.FontSizeFactor);
                tv.SetPadding(0, offsetY, 0, 0);
            }
        }
    }
}
