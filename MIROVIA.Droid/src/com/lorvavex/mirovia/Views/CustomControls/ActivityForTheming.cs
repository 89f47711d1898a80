/*
 * An activity that applies a theme resource ID, passed to its constructor, after it is created.
 */
using Android.App;
using AndroidX.AppCompat.App;

namespace com.lorvavex.mirovia.Views.CustomControls
{
    [Activity(Label = "ActivityForTheming")]
    public class ActivityForTheming : AppCompatActivity
    {
        private readonly int _theme;

        public ActivityForTheming()
        {
        }

        /// <summary>
        /// Only this constructor sets _theme; the parameterless one leaves the field at its
        /// default.
        /// </summary>
        public ActivityForTheming(int theme) : this()
        {
            _theme = theme;
        }

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetTheme(_theme);
        }
    }
}
