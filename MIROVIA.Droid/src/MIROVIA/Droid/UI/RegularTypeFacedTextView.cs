/*
 * Applies one shared, settings-driven typeface and size correction to text views. InitTypeFace
 * reads the selected font path and size from LocalSettingsService, picks a Typeface and sets the
 * static FontSizeFactor and FontSizeScaleXFactor. The result is cached in the Lazy
 * TypefaceRegular, so it is built once until that Lazy is replaced. SetTypeface is called by all
 * five constructors. It first resets the Lazy when either setting differs from the values recorded
 * at the last build. It then applies the typeface and scales the view's current text size and
 * horizontal scale.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.Settings;


namespace MIROVIA.Droid.UI
{
    public class RegularTypeFacedTextView : TextView
    {
        #region class internals

        //--for issue with huge font when using a resource from string
        internal static void RecreateTypeFace()
        {
            // Replacing the Lazy drops the cached typeface, so the next read of
            // TypefaceRegular.Value reruns InitTypeFace with the current settings.
            ResetTypeFace();
        }

        /// <summary>
        /// These hold the settings seen by the last InitTypeFace run, and SetTypeface compares them
        /// with the live settings to decide whether to rebuild. Both start unset, so the first
        /// comparison may reset a Lazy that was never evaluated, which only rebuilds it earlier.
        /// </summary>
        private static String _usedFontPath;
        private static MiroviaFontSize _usedFontSize;

        /// <summary>
        /// These are written only inside InitTypeFace, so they match the current font only after
        /// TypefaceRegular.Value has been read.
        /// </summary>
        internal static float FontSizeFactor = 1;
        internal static float FontSizeScaleXFactor = 1;

        /// <summary>
        /// A Lazy built from a delegate alone uses the default thread-safe mode, so InitTypeFace
        /// runs once per instance even when views are created on several threads.
        /// </summary>
        internal static Lazy<Typeface> TypefaceRegular = new Lazy<Typeface>(InitTypeFace);

        private static void ResetTypeFace()
        {

            TypefaceRegular = new Lazy<Typeface>(InitTypeFace);

        }

        private static Typeface InitTypeFace()
        {

            try
            {

                String fontpath = LocalSettingsService.Instance.UI_SelectedFontPath;
                _usedFontPath = fontpath;
                _usedFontSize = LocalSettingsService.Instance.UI_FontSize;

                // With no font path the code falls back to the platform sans-serif family, drawn
                // at 85% height and 90% width.
                if (string.IsNullOrEmpty(fontpath))
                {
                    FontSizeFactor = 0.85f;//some fonts are too big on Android
                    FontSizeScaleXFactor = 0.9f;
                    return Typeface.Create("sans-serif", TypefaceStyle.Normal);
                }
                else if (fontpath == "OSFONT")
                {
                    FontSizeFactor = 1f;
                    FontSizeScaleXFactor = 1f;
                    return null;
                }
                else
                {
                    //20200407 : adding fallback as some fonts don't have light font
                    fontpath = fontpath.Replace("Light", "Regular");

                    // Neutral factors are set first, so a path that matches none of the names
                    // below keeps 1. The first matching name wins. The Source case changes only
                    // width: Source with Small size gives height 0.9 and width 0.85.
                    FontSizeFactor = 1f;
                    FontSizeScaleXFactor = 1f;
                    if (fontpath.IndexOf("Quicksand", StringComparison.InvariantCultureIgnoreCase) > 0)
                    {
                        FontSizeFactor = 0.9f;
                        FontSizeScaleXFactor = 1f;
                    }
                    else if (fontpath.IndexOf("Ubuntu", StringComparison.InvariantCultureIgnoreCase) > 0)
                    {
                        FontSizeFactor = 0.95f;
                        FontSizeScaleXFactor = 0.9f;
                    }
                    else if (fontpath.IndexOf("Open", StringComparison.InvariantCultureIgnoreCase) > 0)
                    {
                        FontSizeFactor = 0.95f;
                        FontSizeScaleXFactor = 0.9f;
                    }
                    else if (fontpath.IndexOf("Titillium", StringComparison.InvariantCultureIgnoreCase) > 0)
                    {
                        FontSizeFactor = 0.95f;
                        FontSizeScaleXFactor = 0.9f;
                    }
                    else if (fontpath.IndexOf("Source", StringComparison.InvariantCultureIgnoreCase) > 0)
                    {
                        FontSizeScaleXFactor = 0.85f;
                    }

                    // The path, after the Light-to-Regular swap, is loaded from the app's assets.
                    // A missing file throws and ends up in the catch below.
                    return Typeface.CreateFromAsset(Application.Context.Assets, fontpath);
                }
            }
            catch
            {
                // On any failure the platform default typeface is used. The factors keep whatever
                // values were set before the exception, and the size step in finally is still
                // multiplied onto them.
                return Typeface.Default;
            }
            finally
            {
                // Runs after any return or catch, so the size setting is always multiplied onto
                // the font's base factor, e.g. 0.95 for Ubuntu times 1.25 for Bigger gives about
                // 1.19.
                switch (LocalSettingsService.Instance.UI_FontSize)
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




        #endregion


        /// <summary>
        /// All five constructors apply the shared font after the base TextView has read its
        /// attributes, so the size from layout XML is the one that gets scaled.
        /// </summary>
        public RegularTypeFacedTextView(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            RegularTypeFacedTextView.SetTypeface(this);
        }

        public RegularTypeFacedTextView(Context context) : base(context)
        {
            RegularTypeFacedTextView.SetTypeface(this);
        }

        public RegularTypeFacedTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            RegularTypeFacedTextView.SetTypeface(this);
        }

        public RegularTypeFacedTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            RegularTypeFacedTextView.SetTypeface(this);
        }

        public RegularTypeFacedTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            RegularTypeFacedTextView.SetTypeface(this);
        }

        internal static void SetTypeface(TextView target, bool doNotChangeSize = false)
        {
            try
            {
                // A rebuild happens when font or size changed since the cached typeface was made.
                // Views created after a settings change therefore pick it up without a call to
                // RecreateTypeFace.
                if (_usedFontPath != LocalSettingsService.Instance.UI_SelectedFontPath || _usedFontSize != LocalSettingsService.Instance.UI_FontSize)
                {
                    RegularTypeFacedTextView.ResetTypeFace();
                }

                bool changeFontSize;

                if (doNotChangeSize)
                    changeFontSize = false;
                else
                    changeFontSize = true;

                // Value must be read before the factors are used, because reading it may rerun
                // InitTypeFace, which updates them.
                var currentTypeFace = TypefaceRegular.Value;

                if (currentTypeFace != null)
                {
                    target.Typeface = currentTypeFace;
                }

                if (changeFontSize)
                {
                    // TextSize is in pixels, so the scaling is relative to the view's current
                    // size. Applying it twice compounds: 0.85 twice gives about 0.72. Passing
                    // doNotChangeSize skips this step.
                    target.SetTextSize(ComplexUnitType.Px, target.TextSize * FontSizeFactor);
                    target.TextScaleX *= FontSizeScaleXFactor;
                }
            }
            catch (Exception e)
            {
                // Errors are swallowed here, and the view keeps whatever was applied before the
                // failure.
                e.WriteLineIfDebuggerAttached();
            }
        }

    }

}
