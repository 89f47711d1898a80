/*
 * Shows the comments tab of the movie details screen, reading everything from the view model of
 * the hosting MovieDetailsView activity. OnCreateView binds the list, the placeholders and an
 * add-comment button, then subscribes to the view model. When the view model replaces its
 * MovieComments source, the list gets a new adapter and the change subscription moves from the old
 * source to the new one. Changes inside the source only recompute which placeholders are shown.
 * The add button lives in the activity layout, so its visibility follows whether this tab is the
 * visible one.
 */
using Android.Content;
using AndroidX.Fragment.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;


using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.MovieDetails;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.Droid.UI.Views.ShowDetails;
using MIROVIA.Droid.UI.Views.Search;
using Google.Android.Material.FloatingActionButton;

namespace MIROVIA.Droid.UI.Views.MovieDetails
{
    public class MovieDetails_CommentsFragment: Fragment
    {
        MovieDetailsViewModel _movieDetailsViewModel;
        RecyclerView _recyclerView;
        TextView _errorPlaceHolder;
        /// <summary>
        /// The comments source this fragment is currently subscribed to, kept so its handler can be
        /// detached when the view model swaps in a new one.
        /// </summary>
        MovieCommentsDatasource _previousMovieComments;
        TextView _emptyPlaceHolder;
        TextView _tryAgainButton;
        FloatingActionButton _floatingActionButton;

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The host activity must be a MovieDetailsView; the cast throws otherwise.
            _movieDetailsViewModel = ((MovieDetailsView)this.Activity).ViewModel;
            var view = inflater.Inflate(Resource.Layout.movies_9_comments_page, null);

            // Looked up in the activity, not in the inflated page, because the button belongs to
            // the activity layout and is shared by the tabs.
            _floatingActionButton = Activity.FindViewById<FloatingActionButton>(Resource.Id.movieDetails_root_floatingAction_AddComment);
            _floatingActionButton.Clickable = true;
            // The click handler is removed before it is added, so repeated creation keeps a
            // single handler.
            _floatingActionButton.Click -= OnFloatingActionButtonClicked;
            _floatingActionButton.Click += OnFloatingActionButtonClicked;

            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.movieDetails_comments_page_recycler_view);

            _recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            _recyclerView.HasFixedSize = true;
            SetRecyclerAdapter();

            _emptyPlaceHolder = view.FindViewById<TextView>(Resource.Id.movieDetails_comments_page_empty);
            _emptyPlaceHolder.Visibility = ViewStates.Gone;
            // Filled from the single-count label with a count of 0 and an empty second argument.
            _emptyPlaceHolder.Text = string.Format(Translations.MediaItemDetails_Comments_Code_TotalCommentsNumberLabelSingle,
                                                0,
                                                string.Empty);

            _errorPlaceHolder = view.FindViewById<TextView>(Resource.Id.movieDetails_comments_page_error);
            _errorPlaceHolder.Text = Translations.Error_GenericText_Part1_Text;
            _errorPlaceHolder.Visibility = ViewStates.Gone;

            _tryAgainButton = view.FindViewById<TextView>(Resource.Id.movieDetails_comments_page_tryAgain);
            _tryAgainButton.Text = Translations.MediaItemDetails_News_Reload_Content;
            _tryAgainButton.Click += OnTryAgainClicked;
            _tryAgainButton.Visibility = ViewStates.Gone;
            _tryAgainButton.Clickable = true;

            // Removed first so a recreated view does not leave the view model calling this handler
            // twice.
            _movieDetailsViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            _movieDetailsViewModel.PropertyChanged += ViewModel_PropertyChanged;
            // The placeholder fields must be assigned before this point, because
            // ComputeMovieCommentsRelatedFields writes to them.
            RegisterPropertyChangedMovieComments();
            ComputeMovieCommentsRelatedFields();
            return view;
        }

        public override bool UserVisibleHint
        {
            get => base.UserVisibleHint;
            set
            {
                base.UserVisibleHint = value;
                // The hint can be set before OnCreateView has found the button, so a null button
                // is skipped.
                if (_floatingActionButton != null)
                {
                    _floatingActionButton.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                }
            }
        }

        void OnFloatingActionButtonClicked(object sender, System.EventArgs e)
        {
            AddACommentClicked();
        }

        void AddACommentClicked()
        {
            // The returned task is discarded; the click handler neither waits for it nor observes
            // its failures.
            _ = ServiceLocatorMirovia.MessageService.AddACommentAsync(_movieDetailsViewModel.MovieInfo);
        }

        void OnTryAgainClicked(object sender, System.EventArgs e)
        {
            _movieDetailsViewModel.LoadMovieComments(true);
        }

        public override void OnDestroy()
        {
            if (_movieDetailsViewModel != null)
            {
                _movieDetailsViewModel.PropertyChanged -= ViewModel_PropertyChanged;              
            }

            base.OnDestroy();
        }

        void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_movieDetailsViewModel.MovieComments))
            {
                // The shared button shows only while this tab is the visible one.
                _floatingActionButton.Visibility = UserVisibleHint ? ViewStates.Visible : ViewStates.Gone;
                SetRecyclerAdapter();

                RegisterPropertyChangedMovieComments();
                ComputeMovieCommentsRelatedFields();
            }
        }

        void RegisterPropertyChangedMovieComments()
        {
            // Detach from the source being replaced so its later changes no longer reach this
            // fragment.
            if (_previousMovieComments != null)
            {
                _previousMovieComments.PropertyChanged -= MovieComments_PropertyChanged;
            }

            _previousMovieComments = _movieDetailsViewModel.MovieComments;
            if (_previousMovieComments != null)
            {
                // Removing before adding keeps one handler when the same source instance is
                // registered again, as happens on every view creation.
                _previousMovieComments.PropertyChanged -= MovieComments_PropertyChanged;
                _previousMovieComments.PropertyChanged += MovieComments_PropertyChanged;
            }
        }


        void MovieComments_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ComputeMovieCommentsRelatedFields();
        }

        void ComputeMovieCommentsRelatedFields()
        {
            var commentsSource = _movieDetailsViewModel.MovieComments;

            if (commentsSource == null)
            {
                // No source yet, so the placeholders keep their current visibility.
                return;
            }

            // Example: with IsLoading false and IsInError true, the error text and retry button
            // show and the empty label hides; while IsLoading is true, all three are hidden.
            _tryAgainButton.Visibility = _errorPlaceHolder.Visibility = !commentsSource.IsLoading && commentsSource.IsInError ? ViewStates.Visible : ViewStates.Gone;
            _emptyPlaceHolder.Visibility = !commentsSource.IsLoading && commentsSource.IsCommentSourceEmpty && !commentsSource.IsInError ? ViewStates.Visible : ViewStates.Gone;
        }

        void SetRecyclerAdapter()
        {
            var commentsSource = _movieDetailsViewModel.MovieComments;

            if (commentsSource == null)
            {
                return;
            }

            // A new adapter is built on each call, so the list always reads from the current
            // source instance.
            _recyclerView.SetAdapter(new ShowDetailsCommentsRecyclerAdapter(commentsSource));
        }
    }
}
