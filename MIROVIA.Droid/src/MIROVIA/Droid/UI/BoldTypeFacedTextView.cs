/*
 * Applies a bold typeface and a size adjustment, both chosen from the user's font settings, to
 * every text view of this type as it is constructed. InitTypeFace builds the typeface once behind
 * a shared Lazy and also sets the static size and horizontal-scale factors. Each constructor calls
 * SetTypeface, which replaces the Lazy when the saved font path or size preset no longer match the
 * settings. It then reads the Lazy and only afterwards uses the factors, since reading it is what
 * fills them.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;

namespace MIROVIA.Droid.UI
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class BoldTypeFacedTextView : TextView
    {
        internal static void RecreateTypeFace()
        {
            ResetTypeFace();
        }

        /// <summary>
        /// Set by InitTypeFace, so both factors are only valid after BoldTypeface.Value has been
        /// read; shared by all instances.
        /// </summary>
        internal static float FontSizeFactor = 1f;
        internal static float FontSizeScaleXFactor = 1f;

        /// <summary>
        /// Replaced rather than changed when settings differ, so views styled earlier keep the
        /// typeface they already received.
        /// </summary>
        internal static Lazy<Typeface> BoldTypeface = new Lazy<Typeface>(InitTypeFace);

        /// <summary>
        /// Settings the current typeface was built from; SetTypeface compares them with the live
        /// settings, and since the path starts null the first check can trigger a rebuild.
        /// </summary>
        private static string _usedFontPath;
        private static MIROVIA.Core.ViewModels.Settings.MiroviaFontSize _usedFontSize;

        private static void ResetTypeFace()
        {
            BoldTypeface = new Lazy<Typeface>(InitTypeFace);
        }

        /// <summary>
        /// An empty path gives the system sans-serif with smaller factors, "OSFONT" gives null so
        /// the view keeps its own typeface, and any other path is loaded from the app's assets.
        /// </summary>
        private static Typeface InitTypeFace()
        {
            try
            {
                string FontPath = MIROVIA.Core.Common.LocalSettingsService.Instance.UI_SelectedFontPath;
                _usedFontPath = FontPath;
                _usedFontSize = MIROVIA.Core.Common.LocalSettingsService.Instance.UI_FontSize;
                FontSizeFactor = 1f;
                FontSizeScaleXFactor = 1f;
                if (string.IsNullOrEmpty(FontPath))
                {
                    FontSizeFactor = 0.85f;
                    FontSizeScaleXFactor = 0.9f;
                    return Typeface.Create("sans-serif", TypefaceStyle.Normal);
                }
                else if (FontPath == "OSFONT")
                    return null;

                // The stored path names the light variant; every case-sensitive "Light" becomes
                // "Bold", e.g. "fonts/Ubuntu-Light.ttf" turns into "fonts/Ubuntu-Bold.ttf".
                FontPath = FontPath.Replace("Light", "Bold");
                FontSizeFactor = 1f;
                FontSizeScaleXFactor = 1f;
                // The first family name found wins; an unmatched font keeps the 1 and 1 set just
                // above, and Source only narrows the glyphs.
                if (FontPath.IndexOf("Quicksand", StringComparison.InvariantCultureIgnoreCase) > 0)
                {
                    FontSizeFactor = 0.9f;
                    FontSizeScaleXFactor = 1f;
                }
                else if (FontPath.IndexOf("Ubuntu", StringComparison.InvariantCultureIgnoreCase) > 0)
                {
                    FontSizeFactor = 0.95f;
                    FontSizeScaleXFactor = 0.9f;
                }
                else if (FontPath.IndexOf("Open", StringComparison.InvariantCultureIgnoreCase) > 0)
                {
                    FontSizeFactor = 0.95f;
                    FontSizeScaleXFactor = 0.9f;
                }
                else if (FontPath.IndexOf("Titillium", StringComparison.InvariantCultureIgnoreCase) > 0)
                {
                    FontSizeFactor = 0.95f;
                    FontSizeScaleXFactor = 0.9f;
                }
                else if (FontPath.IndexOf("Source", StringComparison.InvariantCultureIgnoreCase) > 0)
                {
                    FontSizeScaleXFactor = 0.85f;
                }

                return Typeface.CreateFromAsset(Application.Context.Assets, FontPath);
            }
            catch
            {
                // The finally block still applies the size preset after this return, as it does
                // after the early returns above.
                return Typeface.Default;
            }
            finally
            {
                // The size preset multiplies the font factor, e.g. Ubuntu at Bigger gives 0.95 ×
                // 1.25 = 1.1875, so 20 px text becomes 23.75 px; other presets leave it unchanged.
                switch (MIROVIA.Core.Common.LocalSettingsService.Instance.UI_FontSize)
                {
                    case MIROVIA.Core.ViewModels.Settings.MiroviaFontSize.ExtraSmall:
                        FontSizeFactor *= 0.75f;
                        break;
                    case MIROVIA.Core.ViewModels.Settings.MiroviaFontSize.Small:
                        FontSizeFactor *= 0.9f;
                        break;
                    case MIROVIA.Core.ViewModels.Settings.MiroviaFontSize.Big:
                        FontSizeFactor *= 1.1f;
                        break;
                    case MIROVIA.Core.ViewModels.Settings.MiroviaFontSize.Bigger:
                        FontSizeFactor *= 1.25f;
                        break;
                }
            }
        }


        public BoldTypeFacedTextView(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        { SetTypeface(); }
        public BoldTypeFacedTextView(Context context) : base(context)
        { SetTypeface(); }
        public BoldTypeFacedTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        { SetTypeface(); }
        public BoldTypeFacedTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        { SetTypeface(); }

        public BoldTypeFacedTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        { SetTypeface(); }


        /// <summary>
        /// Reading Value must come before the scaling, because a rebuild triggered here runs
        /// InitTypeFace, which rewrites both factors.
        /// </summary>
        private void SetTypeface()
        {
            if ((_usedFontPath != MIROVIA.Core.Common.LocalSettingsService.Instance.UI_SelectedFontPath) || (_usedFontSize != MIROVIA.Core.Common.LocalSettingsService.Instance.UI_FontSize))
                ResetTypeFace();

            var Typeface = BoldTypeface.Value;
            if (Typeface != null)
                this.Typeface = Typeface;

            // TextSize is already in pixels, so this multiplies the current size: Quicksand at
            // Small gives 0.9 × 0.9 = 0.81, turning 20 px into 16.2 px.
            SetTextSize(global::Android.Util.ComplexUnitType.Px, TextSize * FontSizeFactor);
            TextScaleX = TextScaleX * FontSizeScaleXFactor;

        }
    }
}
