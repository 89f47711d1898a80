/*
 * Comments tab of a show-details activity: it takes the activity's ShowDetailsViewModel, puts its
 * ShowComments source into a RecyclerView, and toggles error, retry and empty placeholders from
 * that source's state. When the view model replaces ShowComments, the fragment builds a new
 * adapter, moves its PropertyChanged subscription from the old source to the new one, and
 * recomputes the placeholders. A floating add-comment button owned by the activity is shown only
 * while the fragment's user-visible hint is true.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.FloatingActionButton;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;

namespace MIROVIA.Droid.UI.Views.ShowDetails
{
    public class ShowDetails_3_CommentsFragment : Fragment
    {
        ShowDetailsViewModel _showDetailsViewModel = null;
        RecyclerView _recyclerView = null;
        TextView _errorPlaceHolder;
        /// <summary>
        /// The source currently subscribed to, kept so the handler can be removed when the view
        /// model swaps it out.
        /// </summary>
        ShowCommentsDatasource _previousShowComments = null;
        TextView _emptyPlaceHolder;
		TextView _tryAgainButton;
        FloatingActionButton _floatingActionButton;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            
            // The hosting activity must be a ShowDetailsView; any other activity throws
            // InvalidCastException here.
            _showDetailsViewModel = ((ShowDetailsView)Activity).ViewModel;
            View view = inflater.Inflate(Resource.Layout.ShowDetails_3_CommentsFragment, null);

            // The button lives in the activity's layout, not the fragment's. Removing the handler
            // before adding it keeps a single subscription when the view is recreated.
            _floatingActionButton = Activity.FindViewById<FloatingActionButton>(Resource.Id.show_details_comments_floating_action_button);
            _floatingActionButton.Clickable = true;
            _floatingActionButton.Click -= OnAddACommentClicked;
            _floatingActionButton.Click += OnAddACommentClicked;
            
            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.show_details_comments_recycler_view);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            _recyclerView.HasFixedSize = true;
            SetRecyclerAdapter();
            _emptyPlaceHolder = view.FindViewById<TextView>(Resource.Id.show_details_comments_empty_placeholder);
            _emptyPlaceHolder.Visibility = ViewStates.Gone;
            // The empty text uses the single-count comments format with 0 and an empty second
            // argument.
            _emptyPlaceHolder.Text = string.Format(Translations.MediaItemDetails_Comments_Code_TotalCommentsNumberLabelSingle,0,string.Empty);
            _errorPlaceHolder = view.FindViewById<TextView>(Resource.Id.show_details_comments_error_placeholder);
            _errorPlaceHolder.Text = Translations.Error_GenericText_Part1_Text;
            _errorPlaceHolder.Visibility = ViewStates.Gone;
			_tryAgainButton = view.FindViewById<TextView>(Resource.Id.show_details_comments_error_tryagain);
			_tryAgainButton.Text = Translations.MediaItemDetails_News_Reload_Content;
            
            _tryAgainButton.Click += OnTryAgainClicked;
			_tryAgainButton.Visibility = ViewStates.Gone;
            _tryAgainButton.Clickable = true;

            // Remove-then-add keeps a recreated view from stacking duplicate handlers on the
            // activity's view model.
            _showDetailsViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            _showDetailsViewModel.PropertyChanged += ViewModel_PropertyChanged;
            // Subscribing before computing means that later state changes of the current source
            // also update the placeholders.
            RegisterPropertyChangedShowComments();
            ComputeShowCommentsRelatedFields();
            
			return view;
        }



        /// <summary>
        /// Setting the hint shows or hides the activity's floating button. Before OnCreateView the
        /// button is still null, and only the base value is set.
        /// </summary>
        public override bool UserVisibleHint
        {
            get => base.UserVisibleHint;
            set
            {
                base.UserVisibleHint = value;
                if (_floatingActionButton != null)
                {
                    _floatingActionButton.Visibility =
                        value ? ViewStates.Visible : ViewStates.Gone;
                }
            }
        }

        private void OnAddACommentClicked(object sender, EventArgs e)
        {
            AddACommentClicked();
        }

        /// <summary>
        /// Unsubscribes from the activity's button so that it stops calling this fragment once the
        /// view is gone.
        /// </summary>
        public override void OnDestroyView()
        {
            if (_floatingActionButton != null)
                _floatingActionButton.Click -= OnAddACommentClicked;
            base.OnDestroyView();
        }

        private void AddACommentClicked()
        {
            ServiceLocatorMirovia.MessageService.AddACommentAsync(_showDetailsViewModel.ShowInfo);
        }
        

        private void OnTryAgainClicked(object sender, EventArgs e)
        {
            _showDetailsViewModel.LoadShowComments(true, true);
        }

        /// <summary>
        /// The view model subscription is dropped only here and not in OnDestroyView, so it lasts
        /// across view recreation.
        /// </summary>
        public override void OnDestroy()
        {
            if (_showDetailsViewModel != null)
            _showDetailsViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            base.OnDestroy();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a replacement of the whole ShowComments source is handled here; changes inside
            // the source arrive through ShowComments_PropertyChanged.
            if (e.PropertyName == nameof(_showDetailsViewModel.ShowComments))
            {
                _floatingActionButton.Visibility = UserVisibleHint ? ViewStates.Visible : ViewStates.Gone;
                SetRecyclerAdapter();
                RegisterPropertyChangedShowComments();
                ComputeShowCommentsRelatedFields();
            }
        }

        /// <summary>
        /// The removal just before adding keeps at most one subscription, even when the same source
        /// is assigned again.
        /// </summary>
        private void RegisterPropertyChangedShowComments()
        {
            if (_previousShowComments != null)
            {
                _previousShowComments.PropertyChanged -= ShowComments_PropertyChanged;
            }

            _previousShowComments = _showDetailsViewModel.ShowComments;

            if (_previousShowComments != null)
            {
                _previousShowComments.PropertyChanged -= ShowComments_PropertyChanged;
                _previousShowComments.PropertyChanged += ShowComments_PropertyChanged;
            }
        }

        private void ShowComments_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ComputeShowCommentsRelatedFields();
        }

        private void ComputeShowCommentsRelatedFields()
        {
            var showComments = _showDetailsViewModel.ShowComments;
            if (showComments == null)
            {
                return;
            }

            // The error text and retry button share one visibility and show only when idle and in
            // error. The empty text shows only when idle, empty and not in error, so it never
            // appears alongside the error text.
            _tryAgainButton.Visibility = _errorPlaceHolder.Visibility = (!showComments.IsLoading && showComments.IsInError) ? ViewStates.Visible : ViewStates.Gone;
            _emptyPlaceHolder.Visibility = (!showComments.IsLoading && showComments.IsCommentSourceEmpty && !showComments.IsInError) ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// A null source leaves the current adapter in place; otherwise each call makes a new
        /// adapter for the source.
        /// </summary>
        private void SetRecyclerAdapter()
        {
            var comments = _showDetailsViewModel.ShowComments;
            if (comments == null)
            {
                return;
            }
            
            _recyclerView.SetAdapter(new ShowDetailsCommentsRecyclerAdapter(comments));
        }
    }
}
