/*
 * Sets a light typeface and size adjustment from the user's font settings on text views, keeping
 * its own shared Lazy typeface and factors apart from the bold view's. InitTypeFace builds the
 * typeface and sets the factors. SetTypeface rebuilds when the saved path or size preset differ
 * from the live settings, reads the Lazy, which fills the factors, and then scales. Unlike the
 * bold view's method, SetTypeface is static and takes any TextView, and it catches every failure
 * and hands it to WriteLineIfDebuggerAttached.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using MIROVIA.Core.ViewModels.Settings;

namespace MIROVIA.Droid.UI
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class LightTypeFacedTextView : TextView
    {
        /// <summary>
        /// Both factors are only valid after LightTypeface.Value has been read, since InitTypeFace
        /// sets them.
        /// </summary>
        internal static float FontSizeFactor = 1f;
        internal static float FontSizeScaleXFactor = 1f;

        /// <summary>
        /// Rebuilt by swapping in a new Lazy, so views styled before keep their typeface.
        /// </summary>
        internal static Lazy<Typeface> LightTypeface = new Lazy<Typeface>(InitTypeFace);


        internal static void RecreateTypeFace()
        {
            ResetTypeFace();
        }

        /// <summary>
        /// Settings the current typeface was built from, compared with the live settings by
        /// SetTypeface.
        /// </summary>
        private static string _usedFontPath;
        private static MiroviaFontSize _usedFontSize;

        private static void ResetTypeFace()
        {
            LightTypeface = new Lazy<Typeface>(InitTypeFace);
        }

        /// <summary>
        /// The stored path is used as is; an empty path gives the system light sans-serif, "OSFONT"
        /// gives null so targets keep their typeface, and a failing asset load gives the default
        /// typeface.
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
                    return Typeface.Create("sans-serif-light", TypefaceStyle.Normal);
                }
                else if (FontPath == "OSFONT")
                    return null;

                FontSizeFactor = 1f;
                FontSizeScaleXFactor = 1f;
                // E.g. a path containing Ubuntu gets 0.95 and 0.9, while an unmatched font keeps 1
                // and 1.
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
                // The finally block still applies the size preset after this return and after the
                // earlier ones.
                return Typeface.Default;
            }
            finally
            {
                // For example, Titillium at ExtraSmall gives 0.95 × 0.75 = 0.7125, so 20 px
                // text becomes 14.25 px.
                switch (MIROVIA.Core.Common.LocalSettingsService.Instance.UI_FontSize)
                {
                    case MiroviaFontSize.ExtraSmall:
                        FontSizeFactor *= 0.75f;
                        break;
                    case MiroviaFontSize.Small:
                        FontSizeFactor *= 0.9f;
                        break;
                    case MiroviaFontSize.Big:
                        FontSizeFactor *= 1.1f;
                        break;
                    case MiroviaFontSize.Bigger:
                        FontSizeFactor *= 1.25f;
                        break;
                }
            }
        }

        public LightTypeFacedTextView(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        { SetTypeface(this); }
        public LightTypeFacedTextView(Context context) : base(context)
        { SetTypeface(this); }
        public LightTypeFacedTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        { SetTypeface(this); }
        public LightTypeFacedTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        { SetTypeface(this); }

        public LightTypeFacedTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        { SetTypeface(this); }

        /// <summary>
        /// Passing doNotChangeSize as true applies only the typeface. Sizing multiplies the
        /// target's current values, so a view passed twice is scaled twice.
        /// </summary>
        internal static void SetTypeface(TextView target, bool doNotChangeSize = false)
        {
            try
            {
                if ((_usedFontPath != MIROVIA.Core.Common.LocalSettingsService.Instance.UI_SelectedFontPath) || (_usedFontSize != MIROVIA.Core.Common.LocalSettingsService.Instance.UI_FontSize))
                    ResetTypeFace();

                bool DoChangeSize = !doNotChangeSize;
                {
                    // Must come before the scaling, because a rebuild triggered here rewrites the
                    // factors.
                    Typeface Typeface = LightTypeface.Value;
                    if (Typeface != null)
                        target.Typeface = Typeface;

                    if (DoChangeSize)
                    {
                        // Pixel size times factor, e.g. 20 px at factor 0.9 becomes 18 px.
                        target.SetTextSize(global::Android.Util.ComplexUnitType.Px, target.TextSize * FontSizeFactor);
                        target.TextScaleX = target.TextScaleX * FontSizeScaleXFactor;
                    }
                }

            }
            catch (Exception Ex)
            {
                // The failure stops here, so a constructor calling this can't throw from it;
                // anything already applied stays.
                Ex.WriteLineIfDebuggerAttached();
            }


        }
    }
}
