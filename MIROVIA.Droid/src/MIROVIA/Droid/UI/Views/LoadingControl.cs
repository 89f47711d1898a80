/*
 * Tints the spinner of a progress bar with the color chosen in ThemeHelper.SelectedColor each time
 * an instance is constructed. The resolved color is cached in static fields shared by all
 * instances and resolved again only when the selected color resource changes. On Android 10 (Q)
 * and later the tint uses a BlendModeColorFilter, and on earlier versions the PorterDuff overload.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace MIROVIA.Droid.UI.Views;

public class LoadingControl : ProgressBar
{
    public LoadingControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
        Initialize();
    }
    public LoadingControl(Context context) : base(context)
    {
        Initialize();
    }
    public LoadingControl(Context context, IAttributeSet? attrs) : base(context, attrs)
    {
        Initialize();
    }
    public LoadingControl(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        Initialize();
    }
    public LoadingControl(Context context, IAttributeSet? attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
        Initialize();
    }

    /// <summary>
    /// Holds a color resource id, not a color value; ContextCompat.GetColor turns it into the
    /// cached color.
    /// </summary>
    private static int _lastSeenColor = MIROVIA.Droid.UI.Infra.ThemeHelper.SelectedColor;
    private static Android.Graphics.Color? _normalColor;

    private void Initialize()
    {
        // Resolves the color again when nothing is cached yet or the selected resource id differs
        // from the one last resolved.
        if (!_normalColor.HasValue || _lastSeenColor != MIROVIA.Droid.UI.Infra.ThemeHelper.SelectedColor)
        {
            _normalColor = new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(Context!, MIROVIA.Droid.UI.Infra.ThemeHelper.SelectedColor));
            _lastSeenColor = MIROVIA.Droid.UI.Infra.ThemeHelper.SelectedColor;
        }

        if (OperatingSystem.IsAndroidVersionAtLeast((int)BuildVersionCodes.Q))
        {
            if (Android.Graphics.BlendMode.SrcIn is not null)
            {
                IndeterminateDrawable?.SetColorFilter(new Android.Graphics.BlendModeColorFilter(_normalColor!.Value, Android.Graphics.BlendMode.SrcIn));
            }
        }
        else if (Android.Graphics.PorterDuff.Mode.SrcIn is not null)
        {
            IndeterminateDrawable?.SetColorFilter(_normalColor!.Value, Android.Graphics.PorterDuff.Mode.SrcIn);
        }
    }
}
