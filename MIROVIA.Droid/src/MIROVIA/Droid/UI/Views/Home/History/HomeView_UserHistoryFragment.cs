/*
 * Fills the history tab of the home screen from the HomeViewModel shared through
 * HomeView.ViewModel. On view creation it subscribes to the view model, wires pull-to-refresh to a
 * history reload, sets the list, spinner and placeholder from the current state and asks for the
 * history once. Later notifications are dispatched to the main thread: a new list builds a new
 * adapter, loading changes move the spinner and placeholder, and error or empty flags only the
 * placeholder. On destroy the handler is removed and image loads tagged "UserHistory" are
 * cancelled.
 */
using System;
using System.ComponentModel;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using com.lorvavex.mirovia.Helpers;
using Square.Picasso;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using Object = Java.Lang.Object;

namespace MIROVIA.Droid.UI.Views.Home.History;

/// <summary>
/// History tab of the home screen: the user's plays grouped by day, with the plays of the people
/// followed when the setting includes them, read from the view model shared by the home tabs.
/// </summary>
public class HomeView_UserHistoryFragment : Fragment, IReselected
{
    private HomeViewModel _homeViewModel;
    private RecyclerView _recyclerView;
    private SwipeRefreshLayout _swipeContainer;
    private View _emptyPlaceholder;
    private TextView _emptyPlaceholderText;

    /// <summary>
    /// The last fragment whose view was created; Reselect scrolls that fragment's list, whichever
    /// instance it is called on.
    /// </summary>
    private static HomeView_UserHistoryFragment? Instance;

    public override View OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        base.OnCreateView(inflater, container, savedInstanceState);
        _homeViewModel = HomeView.ViewModel;
        // Inflated without a parent; the fragment's container attaches it.
        var toReturn = inflater.Inflate(Resource.Layout.HomeView_Fragment_UserHistory, null);

        // Removing first keeps one subscription when the view is created again.
        _homeViewModel.PropertyChanged -= HomeViewModel_PropertyChanged;
        _homeViewModel.PropertyChanged += HomeViewModel_PropertyChanged;

        _swipeContainer = toReturn.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeContainer);
        _swipeContainer.SetColorSchemeResources(ThemeHelper.SelectedColor);
        _swipeContainer.Refresh += (_, _) =>
        {
            try
            {
                // A failing analytics call must not stop the refresh.
                ServiceLocatorMirovia.AnalyticsService.SendAction("HomeView_UserHistoryFragment", "swipeRefresh");
            }
            catch (Exception e)
            {
                e.WriteLineIfDebuggerAttached();
            }

            // The reload is not awaited; the spinner takes the loading flag right away and follows
            // later IsLoadingFriendsHistory notifications.
            _homeViewModel.LoadFriendsHistoryAsync(true, false);
            _swipeContainer.Refreshing = _homeViewModel.IsLoadingFriendsHistory;
            VibrationService.ConfirmPullToRefresh();
        };
        // The pull must go three times the spinner's end offset, e.g. 192 pixels for an offset of
        // 64.
        _swipeContainer.SetDistanceToTriggerSync(_swipeContainer.ProgressViewEndOffset * 3);

        _recyclerView = toReturn.FindViewById<RecyclerView>(Resource.Id.listItemsContent);
        _recyclerView.SetLayoutManager(new LinearLayoutManager(Context));
        // The same tag as the adapter's image loads, so a fling pauses them and OnDestroy can
        // cancel them.
        _recyclerView.AddOnScrollListener(new BaseScrollListener((Object)"UserHistory"));

        _emptyPlaceholder = toReturn.FindViewById(Resource.Id.placeholder);
        _emptyPlaceholderText = toReturn.FindViewById<TextView>(Resource.Id.text);

        // The views start from the state the shared view model already holds.
        SetAdapter();
        ComputeProgressBarVisibility();
        ComputeEmptyPlaceholderVisibility();
        Instance = this;

        // Read once, then only again when asked (pull to refresh, sync, a play marked).
        _homeViewModel.LoadFriendsHistoryAsync(false, false);

        return toReturn;
    }

    /// <summary>
    /// The view model raises its changes from any thread; the views are updated on the main one.
    /// </summary>
    private void HomeViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            // Each new list gets a new adapter, so the list starts again at the top.
            case nameof(HomeViewModel.FriendsHistoryItems):
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(SetAdapter);
                break;
            case nameof(HomeViewModel.IsLoadingFriendsHistory):
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
                {
                    ComputeProgressBarVisibility();
                    ComputeEmptyPlaceholderVisibility();
                });
                break;
            case nameof(HomeViewModel.IsFriendHistoryEmpty):
            case nameof(HomeViewModel.IsFriendHistoryInError):
            case nameof(HomeViewModel.IsFriendsHistoryInErrorBecauseOfTrakt):
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(ComputeEmptyPlaceholderVisibility);
                break;
        }
    }

    private void SetAdapter()
    {
        // A notification can arrive before the view is created.
        if (_recyclerView == null)
            return;

        _recyclerView.SetAdapter(new UserHistoryRecyclerAdapter(_homeViewModel.FriendsHistoryItems));
    }

    private void ComputeProgressBarVisibility()
    {
        if (_swipeContainer != null)
            _swipeContainer.Refreshing = _homeViewModel.IsLoadingFriendsHistory;
    }

    /// <summary>
    /// Shown for an empty history or a failed read (with the trakt text when trakt is the cause),
    /// never while the history is read.
    /// </summary>
    private void ComputeEmptyPlaceholderVisibility()
    {
        if (_emptyPlaceholder == null)
            return;

        // The text is chosen before the visibility, so it is right when the placeholder appears.
        if (_homeViewModel.IsFriendsHistoryInErrorBecauseOfTrakt)
            _emptyPlaceholderText.Text = Translations.Global_Error_SyncFailureBecauseOfTrakt;
        else
            _emptyPlaceholderText.Text = Translations.Global_NothingToDisplayHere_Text;

        var isEmptyOrInError = _homeViewModel.IsFriendHistoryEmpty || _homeViewModel.IsFriendHistoryInError;
        // An empty history still loading gives Gone; once loading ends and IsFriendHistoryEmpty
        // stays true, it gives Visible.
        _emptyPlaceholder.Visibility = isEmptyOrInError && !_homeViewModel.IsLoadingFriendsHistory
            ? ViewStates.Visible
            : ViewStates.Gone;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        Picasso.Get().CancelTag((Object)"UserHistory");
        _homeViewModel.PropertyChanged -= HomeViewModel_PropertyChanged;
    }

    public void Reselect()
    {
        // Uses the static instance, not this one.
        Instance?._recyclerView?.SmoothScrollToPosition(0);
    }
}
