/*
 * A RecyclerView row that heads one movie group. Fill shows the group's label and an arrow for its
 * collapsed state, and keeps the adapter. A tap on the row flips IsCollapsed, rebuilds the
 * adapter's flat row list from its OriginalsMovies, and refreshes every row.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using MIROVIA.Core.ViewModels.Home;

namespace MIROVIA.Droid.UI.Views.Home
{
    public class HomeMovieHeaderViewHolder : RecyclerView.ViewHolder, IClickableHeader
    {
        private HomeView_Movies_RecyclerAdapter _adapter;
        public ImageView Image { get; }
        public TextView Title { get; }

        public HomeMovieGroup HeaderItem { get; private set; }

        public HomeMovieHeaderViewHolder(View view) : base(view)
        {
            Title = view.FindViewById<TextView>(Resource.Id.Home_MovieList_Header_HeaderLabel);
            Image = view.FindViewById<ImageView>(Resource.Id.Home_MovieList_Header_HeaderImage);
            view.Click += (_, __) => HeaderClick();
        }

        internal void Fill(HomeMovieGroup item, HomeView_Movies_RecyclerAdapter adapter)
        {
            _adapter = adapter;

            // A null group still records the adapter but leaves the previous label, arrow and
            // HeaderItem in place.
            if (item is null)
                return;

            HeaderItem = item;

            Title.Text = item.Label;

            var resId = HeaderItem.IsCollapsed ? Resource.Drawable.arrow_vector_down : Resource.Drawable.arrow_vector_rotated;
            Image.SetImageResource(resId);
        }

        /// <summary>
        /// Static, so toggles coming from every header instance run one at a time.
        /// </summary>
        static object HeaderClickLock = new object();

        public void HeaderClick()
        {
            // Fill must have run with a non-null group before the first tap, because both fields
            // are used here without checks.
            var item = HeaderItem;
            var adapter = _adapter;
            lock (HeaderClickLock)
            {
                item.IsCollapsed = !item.IsCollapsed;

                adapter.Flatten(adapter.OriginalsMovies);
                adapter.NotifyDataSetChanged();
            }
        }
    }
}
