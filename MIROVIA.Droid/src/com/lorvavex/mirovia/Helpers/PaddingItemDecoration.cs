/*
 * Item decoration that shifts only the first adapter item right by a fixed size, leaving every
 * other item's offsets as the base class sets them.
 */
namespace com.lorvavex.mirovia.Helpers
{
    using Android.OS;
    using AndroidX.RecyclerView.Widget;
    using AndroidX.RecyclerView.Widget;

    public class PaddingItemDecoration : RecyclerView.ItemDecoration
    {
        private readonly int _size;

        public PaddingItemDecoration(int size)
        {
            var metrics = Android.Content.Res.Resources.System.DisplayMetrics;
            var density = metrics.Density;
            _ = size / density;
            // _size keeps the value passed in, and it is used as pixels in outRect.
            _size = size;
        }

        public override void GetItemOffsets(Android.Graphics.Rect outRect, Android.Views.View view, RecyclerView parent, RecyclerView.State state)
        {
            base.GetItemOffsets(outRect, view, parent, state);
            if (parent.GetChildAdapterPosition(view) == 0)
            {
                outRect.Left += _size;
            }
        }
    }
}
