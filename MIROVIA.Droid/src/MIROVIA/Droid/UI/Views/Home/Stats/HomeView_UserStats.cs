/*
 * Renders the signed-in user's viewing statistics on Android: a summary, a last-month bar chart
 * and top shows, all-time top shows, genre and network shares, and a friends ranking. OnCreateView
 * binds the layout, draws each section from whatever HomeViewModel already holds, then starts a
 * stats load. Property-change events from HomeViewModel and from its current UserStats object are
 * re-dispatched to the main thread, where the matching Fill methods clear their containers and
 * rebuild them. Each Fill run that loads images subscribes to image URL changes and keeps those
 * subscriptions so they can be released on the next fill or in OnDestroy. A shared _disposed flag
 * stops queued callbacks from touching views once the fragment is torn down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.SwipeRefreshLayout.Widget;
using com.lorvavex.mirovia.Helpers;
using Java.Lang;
using Picasso = Square.Picasso;
using MIROVIA.Common;
using MIROVIA.Core;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.Helpers.WeakSubscription;
using MIROVIA.i18n;
using Exception = System.Exception;

namespace MIROVIA.Droid.UI.Views.Home.Stats
{
	/// <summary>
	/// Fragment for the stats tab; IReselected lets the host scroll it back to the top when its tab
	/// is tapped again.
	/// </summary>
	public class HomeView_UserStats :
		Fragment,
		IReselected
	{
		/// <summary>
		/// Set at the end of OnCreateView to the most recently created view, and read by Reselect.
		/// </summary>
		internal static HomeView_UserStats? Instance;

		TextView _emptyPlaceholder;
		/// <summary>
		/// Taken from HomeView.ViewModel in OnCreateView; every Fill method reads its stats from
		/// here.
		/// </summary>
		HomeViewModel _homeViewModel;
		/// <summary>
		/// Used to move property-change handling onto the UI thread before views are touched.
		/// </summary>
		IMainThreadDispatcher _mainThreadDispatcher;
		TextView _summaryTextView;

		/// <summary>
		/// Root of the stats content, shown only once HomeViewModel reports the stats as loaded.
		/// </summary>
		View _content;
		TextView _lastMontSummaryLineTextView;
		LinearLayout _lastMonthBarChartContainer;
		/// <summary>
		/// One drawable shared by every day bar in the last-month chart, built from the theme's
		/// selected colour.
		/// </summary>
		ColorDrawable _foregroundColorBackgroundDrawable;
		/// <summary>
		/// Light grey used for the chart's day labels and for its one-pixel starting bar.
		/// </summary>
		Color _labelColor;
		TextView _lastMonthChartFirstDateLabel;
		TextView _lastMonthChartLastDateLabel;
		TextView _lastMonthChartMiddleDateLabel;
		LinearLayout _lastMonthTopShowsContainer;

		TextView _lastMonthEmptyPlaceholder;
		TextView _lastMonthChartEmptyPlaceholder;

		LinearLayout _wholeTimeTopShowsContainer;
		LinearLayout _genresContainer;

		LinearLayout _networksContainer;
		
		SwipeRefreshLayout _swipeContainer;
		/// <summary>
		/// Weak subscriptions to image URL changes created by FillWholeTimeTopShows; disposed
		/// before the next fill and in OnDestroy.
		/// </summary>
		List<NotifyPropertyChangedEventSubscription>? _subscriptionsFillWholeTimeTopShows;
		/// <summary>
		/// Same as above for the last-month header and rows; replaced with a new list each time
		/// FillLastMonthTopShows draws.
		/// </summary>
		List<NotifyPropertyChangedEventSubscription>? _subscriptionsFillLastMonthTopShows;
		/// <summary>
		/// Set in Dispose and OnDestroy; every queued callback checks it first and returns once it
		/// is true.
		/// </summary>
		private bool _disposed;
		private NestedScrollView mainScrollView;
		private LinearLayout _friendsStatsContainer;
		private LoadingControl _friendsStatsLoader;
		private TextView _friendStatsError;
		/// <summary>
		/// The UserStats object whose PropertyChanged is currently hooked, kept so the handler can
		/// be detached when the view model swaps in a new one.
		/// </summary>
		private UserStatsViewModel _previousUserStats;

		public override View OnCreateView(LayoutInflater inflater,
			ViewGroup container,
			Bundle? savedInstanceState)
		{
			// The base result is discarded; the view returned is the one inflated below.
			base.OnCreateView(
				inflater,
				container,
				savedInstanceState);

			// Both dependencies are expected to be ready when the view is created; the
			// null-forgiving operators only silence the compiler.
			_homeViewModel = HomeView.ViewModel!;
			_mainThreadDispatcher = ServiceLocatorMirovia.MainThreadDispatcher!;

			View toReturn = inflater.Inflate(
				Resource.Layout.HomeView_UserStats,
				null);

			// Removing before adding keeps exactly one subscription even when the view is created
			// again on the same fragment instance.
			_homeViewModel.PropertyChanged -= HomeViewModel_PropertyChanged;
			_homeViewModel.PropertyChanged += HomeViewModel_PropertyChanged;

			_swipeContainer = toReturn.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeContainer);
			_swipeContainer.SetColorSchemeResources(ThemeHelper.SelectedColor);
			mainScrollView = toReturn.FindViewById<NestedScrollView>(Resource.Id.scrollView);
			
			// A pull records an analytics action, asks for a reload with true, unlike the initial
			// call, and vibrates to confirm the gesture.
			_swipeContainer.Refresh += (_, _) =>
			{
				// Analytics failures are swallowed so they can never stop the reload below.
				try
				{
					ServiceLocatorMirovia.AnalyticsService.SendAction(nameof(HomeView_UserStats),"swipeRefresh");
				}
				catch
				{
					// ignored
				}

				// Not awaited; progress and results arrive through HomeViewModel_PropertyChanged.
				_homeViewModel.LoadUsersStatsAsync(true);
				VibrationService.ConfirmPullToRefresh();
			};

			// Makes the pull three times longer than the spinner's end offset before a refresh
			// fires, e.g. an offset of 100 px needs a 300 px pull.
			_swipeContainer.SetDistanceToTriggerSync(_swipeContainer.ProgressViewEndOffset * 3);

			// Both helpers need _swipeContainer and _homeViewModel, which are set above, so they
			// must run after those lines.
			InitProgressBar(toReturn);
			InitEmptyPlaceholder(toReturn);

			_summaryTextView = toReturn.FindViewById<TextView>(Resource.Id.userStats_summaryLabel)!;
			_lastMontSummaryLineTextView = toReturn.FindViewById<TextView>(Resource.Id.userStats_lastMonthSummaryLabel)!;
			
			var watchTimeRepartGenreHeader = toReturn.FindViewById<TextView>(Resource.Id.userStats_genre_groupHeader)!;
			watchTimeRepartGenreHeader.Text = Translations.Home_UserStats_Genres_GroupHeader_Text;

			var repartTopShowsGroupHeader = toReturn.FindViewById<TextView>(Resource.Id.userStats_repartTopShows_groupHeader)!;
			repartTopShowsGroupHeader.Text = Translations.Home_UserStats_TopShow_GroupHeader_Text;

			var lastMonthTitleTextView = toReturn.FindViewById<TextView>(Resource.Id.userStats_lastMonth_groupHeader)!;
			lastMonthTitleTextView.Text = Translations.Home_UserStats_LastMonth_GroupHeader_Text;
			
			var lastMonthRepartTopShowsGroupHeader = toReturn.FindViewById<TextView>(Resource.Id.userStats_lastMonth_repartTopShow_groupHeader)!;
			lastMonthRepartTopShowsGroupHeader.Text = Translations.Home_UserStats_LastMonthTopShow_GroupHeader_Text;
			
			// Draws from the current UserStats right away; FillSummary returns without change when
			// there is none yet.
			FillSummary();

			_lastMonthBarChartContainer = toReturn.FindViewById<LinearLayout>(Resource.Id.userStats_lastMonth_barChartContainer)!;
			// Created before FillLasthMonthBarChart runs, because the chart reads both of these
			// values.
			_foregroundColorBackgroundDrawable = new ColorDrawable(new Color(ContextCompat.GetColor(Context, ThemeHelper.SelectedColor)));
			_labelColor = new Color(ContextCompat.GetColor(Context, Resource.Color.light_gray_disabled));
			
			_lastMonthChartFirstDateLabel = toReturn.FindViewById<TextView>(Resource.Id.lastMonth_chart_firstLabel)!;
			_lastMonthChartLastDateLabel = toReturn.FindViewById<TextView>(Resource.Id.lastMonth_chart_lastLabel)!;
			_lastMonthChartMiddleDateLabel = toReturn.FindViewById<TextView>(Resource.Id.lastMonth_chart_middleDateLabel)!;
			_lastMonthChartEmptyPlaceholder = toReturn.FindViewById<TextView>(Resource.Id.lastMonth_chart_emptyPlaceholder)!;
			_lastMonthChartEmptyPlaceholder.Text = Translations.Home_UserStats_LastMonthEmpty_Text;

			// Draws the chart now if the last-month stats are already loaded; otherwise it shows
			// the chart placeholder.
			FillLasthMonthBarChart();

            // *********** friend stats

            _friendsStatsContainer = toReturn.FindViewById<LinearLayout>(Resource.Id.friendStats_container);
            // The loader and error views sit beside the container and FillFriendsStats toggles
            // them, so all three must be found before it is called.
            _friendsStatsLoader = toReturn.FindViewById<LoadingControl>(Resource.Id.friendStats_loading_container);
            _friendStatsError = toReturn.FindViewById<TextView>(Resource.Id.friendStats_error_container);
            _friendStatsError.Text = Translations.Error_GenericText_Part1_Text;
            // ***********
            var groupHeader = toReturn.FindViewById<TextView>(Resource.Id.userStats_friends_groupHeader)!;
            groupHeader.Text = Translations.Home_UserStats_FriendsStatsHeader;

            // On a fresh instance this field is still null; on a recreated view it still points to
            // the object hooked the last time.
            if (_previousUserStats != null)
            {
                _previousUserStats.PropertyChanged -= OnUserStatsPropertyChanged;
            }
            // The new UserStats may be null, so the subscription is attached only when an object
            // exists.
            _previousUserStats = _homeViewModel.UserStats;
            if (_previousUserStats != null)
            {
                _previousUserStats.PropertyChanged += OnUserStatsPropertyChanged;
            }

            // Shows the loader when there are no stats yet or friend stats are still loading, the
            // error text when they failed, and the ranked rows otherwise.
            FillFriendsStats();

            // The remaining containers are looked up before their Fill calls, since each Fill
            // writes into its container directly.
            _lastMonthTopShowsContainer = toReturn.FindViewById<LinearLayout>(Resource.Id.userStats_lastMonth_repartTopShows_container)!;
			_lastMonthEmptyPlaceholder = toReturn.FindViewById<TextView>(Resource.Id.userStats_lastMonth_repartTopShows_emptyPlaceholder)!;
			_lastMonthEmptyPlaceholder.Text = Translations.Home_UserStats_LastMonthEmpty_Text;

			FillLastMonthTopShows();
			
			_wholeTimeTopShowsContainer = toReturn.FindViewById<LinearLayout>(Resource.Id.userStats_repartTopShows_container)!;
			FillWholeTimeTopShows();
			
			// genre
			_genresContainer = toReturn.FindViewById<LinearLayout>(Resource.Id.userStats_genre_container)!;
			FillGenreRepart();

			_networksContainer = toReturn.FindViewById<LinearLayout>(Resource.Id.userStats_networks_container)!;
			var networkHeader = toReturn.FindViewById<TextView>(Resource.Id.userStats_networks_groupHeader)!;
			networkHeader.Text = Translations.Home_UserStats_Networks_GroupHeader_Text;
			FillNetworksRepart();

			// Published before the load starts so Reselect can reach this view.
			Instance = this;
			// Read once; later only a pull or the end of a sync reads the stats again.
			_homeViewModel.LoadUsersStatsAsync();
			return toReturn;
		}

		/// <summary>
		/// Called on whichever thread raises the event; every branch queues its UI work through the
		/// main thread dispatcher.
		/// </summary>
		private void HomeViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Events can still arrive after teardown if a subscription outlives the fragment; they
			// are ignored then.
			if (_disposed)
			{
				return;
			}
			switch (e.PropertyName)
			{
				case nameof(HomeViewModel.IsLoadingUserStats):
				{
					// Loading changes affect both the swipe spinner and the empty placeholder, so
					// both are recomputed together.
					_mainThreadDispatcher.RequestMainThreadAction(() =>
					{
						// The fragment may be destroyed between queueing this action and running
						// it, so the flag is checked again.
						if (_disposed)
						{
							return;
						}
						ComputeProgressBarVisibility();
						ComputeEmptyPlaceholderVisibility();
					});
					break;
				}

				case nameof(HomeViewModel.IsUserStatsLoaded):
				{
					// The method is passed directly here, so this branch has no second _disposed
					// check on the UI thread.
					_mainThreadDispatcher.RequestMainThreadAction(ComputeProgressBarVisibility);
					break;
				}

				// The hook is moved to the new UserStats object first, so its friend-stats events
				// are heard and the old object no longer calls back.
				case nameof(HomeViewModel.UserStats):
				{
					if (_previousUserStats != null)
					{
						_previousUserStats.PropertyChanged -= OnUserStatsPropertyChanged;
					}
					
					_previousUserStats = _homeViewModel.UserStats;
					_previousUserStats.PropertyChanged += OnUserStatsPropertyChanged;

					// Every section that depends on the whole stats object is redrawn. The
					// last-month sections are left to the IsLastMonthStatsLoaded branch.
					_mainThreadDispatcher.RequestMainThreadAction(() =>
					{
						if (_disposed)
						{
							return;
						}
						FillFriendsStats();
						FillSummary();
						FillWholeTimeTopShows();
						FillGenreRepart();
						FillNetworksRepart();
					});
					break;
				}

				// Last-month data has its own loaded flag; when it changes, the three last-month
				// sections are redrawn together.
				case nameof(HomeViewModel.IsLastMonthStatsLoaded):
				{
					_mainThreadDispatcher.RequestMainThreadAction(() =>
					{
						if (_disposed)
						{
							return;
						}
						FillLastMonthTopShows();
						FillLasthMonthBarChart();
						FillLastMonthSummary();
					});
					break;
				}
			}
		}

		/// <summary>
		/// Listens to the current UserStats object; only the two friend-stats flags trigger a
		/// redraw, and only of the friends section.
		/// </summary>
		private void OnUserStatsPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(UserStatsViewModel.IsFriendStatsInError):
				case nameof(UserStatsViewModel.IsLoadingFriendStats):
					_mainThreadDispatcher.RequestMainThreadAction(() =>
					{
						if (_disposed)
						{
							return;
						}
						FillFriendsStats();
					});
					break;
			}
		}

		private void FillNetworksRepart()
		{
			// The guard tests TopShows although Networks is what is read below; with no TopShows
			// the section is left as it was.
			if (_homeViewModel?.UserStats?.TopShows is null)
			{
				return;
			}
			
			//clean
			_networksContainer!.RemoveAllViews();
			// Each network becomes one inflated repart row. Item2 sets the weights of the row's
			// two parts: 30 gives the rank part 70 and the percent part 30, so the percent bar
			// fills 30% of the row.
			LayoutInflater inflater = LayoutInflater.FromContext(Context)!;
			
			foreach (var network in _homeViewModel.UserStats.Networks)
			{
				View highLightLayout = inflater.Inflate(
					Resource.Layout.activity_repart_element,
					null,
					false);


				((LinearLayout.LayoutParams)highLightLayout.FindViewById<View>(Resource.Id.repart_ele_rank_layout)!.LayoutParameters!).Weight = 100 - network.Item2;
				((LinearLayout.LayoutParams)highLightLayout.FindViewById<View>(Resource.Id.repart_ele_percent_layout)!.LayoutParameters!).Weight = network.Item2;

				// Item1 is shown unchanged as the row title.
				highLightLayout.FindViewById<TextView>(Resource.Id.repart_ele_title_tv)!.Text = network.Item1;
				_networksContainer.AddView(highLightLayout);
			}
		}
		
		/// <summary>
		/// Same row layout and weight split as the networks section, plus a tap that opens the
		/// top-genre page.
		/// </summary>
		private void FillGenreRepart()
        {
            // As in FillNetworksRepart, the guard checks TopShows and not Genres.
            if (_homeViewModel?.UserStats?.TopShows is null)
            {
                return;
            }

            //clean
            _genresContainer!.RemoveAllViews();
            LayoutInflater inflater = LayoutInflater.FromContext(Context)!;
            
            foreach(var genre in _homeViewModel.UserStats.Genres)
            {
                View highLightLayout = inflater.Inflate(
                    Resource.Layout.activity_repart_element,
                    null,
                    false);


                ((LinearLayout.LayoutParams)highLightLayout.FindViewById<View>(Resource.Id.repart_ele_rank_layout)!.LayoutParameters!).Weight = 100 - genre.Item2;
                ((LinearLayout.LayoutParams)highLightLayout.FindViewById<View>(Resource.Id.repart_ele_percent_layout)!.LayoutParameters!).Weight = genre.Item2;

                // Item1 is a genre slug turned into display text. Item3 below is what the
                // navigation receives.
                highLightLayout.FindViewById<TextView>(Resource.Id.repart_ele_title_tv)!.Text = StringHelpers.TranslateGenreSlug(genre.Item1);
                highLightLayout.Clickable = true;
                // The lambda captures this iteration's genre, so each row opens its own genre.
                highLightLayout.Click += (_, _) =>
                {
                    ServiceLocatorMirovia.NavigationService.NavigateToTopGenrePage(
                        genre.Item3,
                        MediaItemType.Show);
                };
                _genresContainer.AddView(highLightLayout);
            }
        }

        /// <summary>
        /// Rebuilds the friends ranking. It clears the rows and hides the error first, so each call
        /// starts from an empty section.
        /// </summary>
        private void FillFriendsStats()
        {
            // Locks on the container object so two calls cannot interleave their rebuilds of it.
            lock (_friendsStatsContainer!)
            {
                _friendsStatsContainer.RemoveAllViews();
                _friendStatsError.Visibility = ViewStates.Gone;
                // != false is true both when the flag is true and when UserStats is null, e.g.
                // with no stats yet the loader is shown and nothing else is drawn.
                if (_homeViewModel?.UserStats?.IsLoadingFriendStats != false)
                {
                    _friendsStatsLoader.Visibility = ViewStates.Visible;
                    return;
                }
                _friendsStatsLoader.Visibility = ViewStates.Gone;

                // Same null handling: missing stats or a failed friend load shows the error text
                // and no rows.
                if (_homeViewModel?.UserStats?.IsFriendStatsInError != false)
                {
                    _friendStatsError.Visibility = ViewStates.Visible;
                    return;
                }

                LayoutInflater inflater = LayoutInflater.FromContext(Context)!;
                // The rank shown is this counter plus one, so rows read 1, 2, 3 in enumeration
                // order of FriendsStats.
                int i = 0;
                foreach (var kvp in _homeViewModel.UserStats.FriendsStats)
                {
                    View highLightLayout = inflater.Inflate(
                    Resource.Layout.activity_friends_stats_element,
                    null,
                    false);

                    highLightLayout.FindViewById<TextView>(Resource.Id.friendStatsElement_rank)!.Text = (i + 1).ToString();
                    highLightLayout.FindViewById<TextView>(Resource.Id.friendStatsElement_name)!.Text = kvp.Key.DisplayName;
                    // The friend's episode minutes become a TimeSpan, e.g. 90 minutes is TimeSpan
                    // 1:30, then formatted by the shared helper.
                    highLightLayout.FindViewById<TextView>(Resource.Id.friendStatsElement_time)!.Text = TimeSpan.FromMinutes(kvp.Value.episodes.minutes).ToHumanReadableTimeSpanString();

                    _friendsStatsContainer.AddView(highLightLayout);
                    i++;
                }
            }
        }
		
		/// <summary>
		/// Redraws the all-time top shows: a large header for the first show, then one row per
		/// entry in TopShows, each with images that reload when their URL resolves.
		/// </summary>
		void FillWholeTimeTopShows()
        {
			// Without TopShows nothing is cleared, so any rows drawn earlier stay on screen.
			if (_homeViewModel?.UserStats?.TopShows is null)
			{
				return;
			}

			// Old subscriptions point at views that are about to be removed; disposing them stops
			// late URL changes from loading into those views.
			if (_subscriptionsFillWholeTimeTopShows is not null)
			{
				foreach (var sub in _subscriptionsFillWholeTimeTopShows)
				{
					sub.Dispose();
				}
			}
			
			//clean
			_wholeTimeTopShowsContainer!.RemoveAllViews();
			// A fresh list collects this run's subscriptions for the next fill or for OnDestroy.
			_subscriptionsFillWholeTimeTopShows = [];
			
			// insert header
			LayoutInflater inflater = LayoutInflater.FromContext(Context)!;
            // The header is fed from FirstShow, which is separate from the TopShows list rendered
            // after it.
            var topShow = _homeViewModel?.UserStats?.FirstShow;

			var headerView = inflater.Inflate(Resource.Layout.HomeView_UserStats_topShow_header_element, null, false)!;
			headerView.Clickable = true;
			headerView.Click += (_, _) =>
			{
				ServiceLocatorMirovia.NavigationService.NavigateToShowPage(topShow.ShowId, string.Empty);
			};
			
			// The banner is loaded twice on purpose: once now with the current URL, and again
			// through this subscription when FinalImageUrl changes later.
			var subImageUrl = topShow.BannerImageUrlManager.WeakSubscribe((_, __) =>
			{
				if (_disposed)
				{
					return;
				}
				if (__.PropertyName == nameof(ImageUrlManager.FinalImageUrl))
				{
					// URL changes can be raised off the UI thread, so the Picasso call is queued
					// onto it.
					ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
					{
						try
						{
							if (_disposed)
							{
								return;
							}
							var bannerImageView = headerView.FindViewById<ImageView>(Resource.Id.userStats_topShowheaderElement_bannerImageView)!;
							// The shared tag lets OnDestroy cancel every pending request from this
							// view in one call.
							Picasso.Picasso.Get()
								.Load(topShow.BannerImageUrlManager.FinalImageUrl)
								.Tag(nameof(HomeView_UserStats))
								.Placeholder(ThemeHelper.WidePlaceholder)
								.Into(bannerImageView);
						}
						catch (Exception ex)
						{
							ErrorManagementService.RecordExceptionForAnalytic(
								ex,
								nameof(HomeView_UserStats),
								"topShow.BannerImageUrlManager - Image loading");
						}
					});
				}
			});
			// Kept so the subscription can be disposed, since the view does not otherwise hold it.
			_subscriptionsFillWholeTimeTopShows.Add(subImageUrl);
			// Load failures are reported to analytics and the header is still added without its
			// image.
			try
			{
				Picasso.Picasso.Get()
					.Load(topShow.BannerImageUrlManager.FinalImageUrl)
					.Tag(nameof(HomeView_UserStats))
					.Placeholder(ThemeHelper.WidePlaceholder)
					.Into(headerView.FindViewById<ImageView>(Resource.Id.userStats_topShowheaderElement_bannerImageView));
			}
			catch (Exception ex)
			{
				ErrorManagementService.RecordExceptionForAnalytic(
					ex,
					nameof(HomeView_UserStats),
					"topShow.BannerImageUrlManager - Image loading");
			}
			// The clear art follows the same pattern as the banner, without a placeholder.
			var subClearArt = topShow.ClearArtUrlManager.WeakSubscribe((_, __) =>
			{
				if (_disposed)
				{
					return;
				}
				if (__.PropertyName == nameof(ImageUrlManager.FinalImageUrl))
				{
					ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
					{
						if (_disposed)
						{
							return;
						}
						try
						{
							var clearArtImageView = headerView.FindViewById<ImageView>(Resource.Id.userStats_topShowheaderElement_clearArtImageView)!;
							Picasso.Picasso.Get()
								.Load(topShow.ClearArtUrlManager.FinalImageUrl)
								.Tag(nameof(HomeView_UserStats))
								.Into(clearArtImageView);
						}
						catch (Exception ex)
						{
							ErrorManagementService.RecordExceptionForAnalytic(
								ex,
								nameof(HomeView_UserStats),
								"topShow.ClearArtUrlManager - Image loading");
						}
					});
				}
			});
			_subscriptionsFillWholeTimeTopShows.Add(subClearArt);
            try
            {
                Picasso.Picasso.Get()
                    .Load(topShow.ClearArtUrlManager.FinalImageUrl)
                    .Tag(nameof(HomeView_UserStats))
                    .Into(headerView.FindViewById<ImageView>(Resource.Id.userStats_topShowheaderElement_clearArtImageView));
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(
                    ex,
                    nameof(HomeView_UserStats),
                    "topShow.ClearArtUrlManager - Image loading");
            }
			
			// competitivness for first position
			headerView.FindViewById<TextView>(Resource.Id.userStats_topShow_episodeWatched)!.Text = topShow.WatchedEpisodeLabel;
			// The labels are preformatted strings from the view model; HumanIndex is the rank
			// shown on the header.
			headerView.FindViewById<TextView>(Resource.Id.userStats_topShow_watchTime)!.Text = topShow.WatchedTimeLabel;
			headerView.FindViewById<TextView>(Resource.Id.userStats_topShowheaderElement_index)!.Text = topShow.HumanIndex.ToString();

			// The header is added before the loop, so it is always the first child of the
			// container.
			_wholeTimeTopShowsContainer.AddView(headerView);

			// The variable show is declared inside the loop body, so each click and image callback
			// captures its own show.
			for (int i = 0; i < _homeViewModel.UserStats.TopShows.Count; i++)
			{
				var show = _homeViewModel.UserStats.TopShows[i];
				var viewToSet = inflater.Inflate(Resource.Layout.HomeView_UserStats_topShow_repartelement, null, false)!;
				viewToSet.Clickable = true;
				viewToSet.Click += (_, _) =>
				{
					ServiceLocatorMirovia.NavigationService.NavigateToShowPage(show.ShowId, string.Empty);
				};
				
				// Unlike the header callbacks, this one checks the property name before _disposed,
				// which gives the same result.
				var sub = show.ImageUrlManager.WeakSubscribe((_, __) =>
				{
					if (__.PropertyName == nameof(ImageUrlManager.FinalImageUrl))
					{
						if (_disposed)
						{
							return;
						}
						ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
						{
							try
							{
								if (_disposed)
								{
									return;
								}
								var viewToSetImageView = viewToSet.FindViewById<ImageView>(Resource.Id.userStats_topShow_repartimageview)!;
								Picasso.Picasso.Get()
									.Load(show.ImageUrlManager.FinalImageUrl)
									.Tag(nameof(HomeView_UserStats))
									.Placeholder(ThemeHelper.BackgroundPlaceHolder)
									.Transform(new RoundedRectangleTransformation(4))
									.Into(viewToSetImageView);
							}
							catch (Exception ex)
							{
								ErrorManagementService.RecordExceptionForAnalytic(
									ex, 
									nameof(HomeView_UserStats),
									"show.ImageUrlManager - Image loading");
							}
						});
					}
				});
				_subscriptionsFillWholeTimeTopShows.Add(sub);
				try
				{
					Picasso.Picasso.Get()
						.Load(show.ImageUrlManager.FinalImageUrl)
						.Tag(nameof(HomeView_UserStats))
						.Placeholder(ThemeHelper.BackgroundPlaceHolder)
						.Transform(new RoundedRectangleTransformation(4))
						.Into(viewToSet.FindViewById<ImageView>(Resource.Id.userStats_topShow_repartimageview));
				}
				catch (Exception ex)
				{
					ErrorManagementService.RecordExceptionForAnalytic(
						ex, 
						nameof(HomeView_UserStats),
						"show.ImageUrlManager - Image loading");
				}
				viewToSet.FindViewById<TextView>(Resource.Id.userStats_topShow_episodeWatched)!.Text = show.WatchedEpisodeLabel;
				viewToSet.FindViewById<TextView>(Resource.Id.userStats_topShow_watchTime)!.Text = show.WatchedTimeLabel;
				viewToSet.FindViewById<TextView>(Resource.Id.userStats_topShowheaderElement_index)!.Text = show.HumanIndex.ToString();

				_wholeTimeTopShowsContainer.AddView(viewToSet);
			}
		}

        /// <summary>
        /// Redraws the last-month top shows. The outcome is the placeholder when data is missing,
        /// an empty container while loading, or a header plus rows once loaded.
        /// </summary>
        private void FillLastMonthTopShows()
        {
	        try
	        {
				if (_disposed)
				{
					return;
				}

				// Both the single top show and the list must be present; if either is null only
				// the placeholder is shown and the old content is left in place.
				var topShow = _homeViewModel?.UserStats?.LastMonthTopShow;
				var userStatsLastMonthTopShows = _homeViewModel?.UserStats?.LastMonthTopShows;
				if (topShow is null || userStatsLastMonthTopShows is null)
				{
					FillLastMonthTopShowsEmptyPlaceholder();
					return;
				}
				
				// Clears the container and hides the placeholder before the loaded check, so while
				// loading the section is blank and not stale.
				FillLastMonthTopShowsPrepare();
				if (!_homeViewModel.IsLastMonthStatsLoaded)
				{
					return;
				}
				// A new list replaces the old reference. The subscriptions it held are only
				// disposed from OnDestroy.
				_subscriptionsFillLastMonthTopShows = [];
				
				var inflater = LayoutInflater.FromContext(Context)!;
				// The header is added first, so it stays above the rows.
				FillLastMonthTopShowsHeader(inflater, topShow);
				FillLastMonthTopShowsItems(userStatsLastMonthTopShows, inflater);
	        }
	        catch (ObjectDisposedException ex)
	        {
				// Views torn down while this runs raise ObjectDisposedException; it is logged
				// under a debugger and the section is left as drawn so far.
				ex.WriteLineIfDebuggerAttached();
	        }
        }

        /// <summary>
        /// Only shows the placeholder; the container keeps whatever it held before.
        /// </summary>
        private void FillLastMonthTopShowsEmptyPlaceholder() =>
	        _lastMonthEmptyPlaceholder.Visibility = ViewStates.Visible;

        private void FillLastMonthTopShowsPrepare()
        {
	        _lastMonthEmptyPlaceholder.Visibility = ViewStates.Gone;
	        _lastMonthTopShowsContainer!.RemoveAllViews();
        }

        /// <summary>
        /// Adds one row per last-month show, in list order, using the same row layout as the
        /// all-time list but with Fit so images are sized to their view.
        /// </summary>
        private void FillLastMonthTopShowsItems(List<ShowStatsViewModel> userStatsLastMonthTopShows, LayoutInflater layoutInflater)
        {
			if (_disposed)
			{
				return;
			}
			try
			{
				for (int i = 0; i < userStatsLastMonthTopShows.Count; i++)
				{
					var show = userStatsLastMonthTopShows[i];
					var viewToSet = layoutInflater.Inflate(Resource.Layout.HomeView_UserStats_topShow_repartelement, null, false)!;
					viewToSet.Clickable = true;
					viewToSet.Click += (_, _) =>
					{
						ServiceLocatorMirovia.NavigationService.NavigateToShowPage(show.ShowId, string.Empty);
					};
				
					// Loads the poster now and again whenever its FinalImageUrl changes, on the UI
					// thread.
					var sub = show.ImageUrlManager.WeakSubscribe((_, __) =>
					{
						if (_disposed)
						{
							return;
						}
						if (__.PropertyName == nameof(ImageUrlManager.FinalImageUrl))
						{
							if (_disposed)
							{
								return;
							}
							ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
							{
								if (_disposed)
								{
									return;
								}
								try
								{
				                    var viewToSetImageView = viewToSet.FindViewById<ImageView>(Resource.Id.userStats_topShow_repartimageview)!;
									Picasso.Picasso.Get()
										.Load(show.ImageUrlManager.FinalImageUrl)
										.Tag(nameof(HomeView_UserStats))
				                        .Placeholder(ThemeHelper.BackgroundPlaceHolder)
				                        .Transform(new RoundedRectangleTransformation(4))
				                        .Fit()
										.Into(viewToSetImageView);
								}
								catch (ObjectDisposedException)
								{
									// swallow this exception
								}
							});
						}
					});
					_subscriptionsFillLastMonthTopShows.Add(sub);
                    // This direct load is not wrapped in its own try block, so a failure here
                    // jumps to the outer handler and skips the rows after it.
                    Picasso.Picasso.Get()
	                    .Load(show.ImageUrlManager.FinalImageUrl)
	                    .Tag(nameof(HomeView_UserStats))
	                    .Placeholder(ThemeHelper.BackgroundPlaceHolder)
	                    .Fit()
	                    .Transform(new RoundedRectangleTransformation(4))
	                    .Into(viewToSet.FindViewById<ImageView>(Resource.Id.userStats_topShow_repartimageview));
					
					viewToSet.FindViewById<TextView>(Resource.Id.userStats_topShow_episodeWatched)!.Text = show.WatchedEpisodeLabel;
					viewToSet.FindViewById<TextView>(Resource.Id.userStats_topShow_watchTime)!.Text = show.WatchedTimeLabel;
					viewToSet.FindViewById<TextView>(Resource.Id.userStats_topShowheaderElement_index)!.Text = show.HumanIndex.ToString();

					_lastMonthTopShowsContainer.AddView(viewToSet);
				}
			}
			catch (ObjectDisposedException)
			{
				// swallow this exception
			}
        }

        /// <summary>
        /// Builds the big first-place card for last month, with banner and clear art that reload
        /// when their URLs change.
        /// </summary>
        private void FillLastMonthTopShowsHeader(LayoutInflater layoutInflater, ShowStatsViewModel topShow)
        {
	        var headerView = layoutInflater.Inflate(Resource.Layout.HomeView_UserStats_topShow_header_element, null, false)!;
	        headerView.Clickable = true;
	        headerView.Click += (_, _) =>
	        {
		        ServiceLocatorMirovia.NavigationService.NavigateToShowPage(topShow.ShowId, string.Empty);
	        };
				
	        var subImageUrl = topShow.BannerImageUrlManager.WeakSubscribe((_, __) =>
	        {
		        if (_disposed)
		        {
			        return;
		        }
		        if (__.PropertyName == nameof(ImageUrlManager.FinalImageUrl))
		        {
			        // The banner load is queued onto the main thread twice in a row, so it runs on
			        // a later pass than the other image callbacks.
			        ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
			        {
				        if (_disposed)
				        {
					        return;
				        }
				        ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
				        {
					        if (_disposed)
					        {
						        return;
					        }
					        try
					        {
						        var bannerImageView = headerView.FindViewById<ImageView>(Resource.Id.userStats_topShowheaderElement_bannerImageView)!;
						        Picasso.Picasso.Get()
							        .Load(topShow.BannerImageUrlManager.FinalImageUrl)
							        .Tag(nameof(HomeView_UserStats))
							        .Placeholder(ThemeHelper.WidePlaceholder)
							        .Into(bannerImageView);
					        }
					        catch (ObjectDisposedException)
					        {
						        // swallow this exception
					        }
				        });
			        });
		        }
	        });
	        // Same list as the row subscriptions, so all of them are released together in
	        // OnDestroy.
	        _subscriptionsFillLastMonthTopShows.Add(subImageUrl);
	        Picasso.Picasso.Get()
		        .Load(topShow.BannerImageUrlManager.FinalImageUrl)
		        .Tag(nameof(HomeView_UserStats))
		        .Placeholder(ThemeHelper.WidePlaceholder)
		        .Into(headerView.FindViewById<ImageView>(Resource.Id.userStats_topShowheaderElement_bannerImageView));
	        // The clear art uses Fit and no placeholder, matching the direct load below it.
	        var subClearArt = topShow.ClearArtUrlManager.WeakSubscribe((_, __) =>
	        {
		        if (_disposed)
		        {
			        return;
		        }
		        if (__.PropertyName == nameof(ImageUrlManager.FinalImageUrl))
		        {
					if (_disposed)
					{
						return;
					}
					ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
			        {
				        // avoid ObjectDisposedException
				        try
				        {
					        if (_disposed)
					        {
						        return;
					        }
					        var clearArtImageView = headerView.FindViewById<ImageView>(Resource.Id.userStats_topShowheaderElement_clearArtImageView)!;
					        Picasso.Picasso.Get()
						        .Load(topShow.ClearArtUrlManager.FinalImageUrl)
						        .Tag(nameof(HomeView_UserStats))
						        .Fit()
						        .Into(clearArtImageView);
				        }
				        catch (ObjectDisposedException ex)
				        {
					        // swallow this exception
					        ex.WriteLineIfDebuggerAttached();
				        }
			        });
		        }
	        });
	        _subscriptionsFillLastMonthTopShows.Add(subClearArt);
	        Picasso.Picasso.Get()
		        .Load(topShow.ClearArtUrlManager.FinalImageUrl)
		        .Tag(nameof(HomeView_UserStats))
		        .Fit()
		        .Into(headerView.FindViewById<ImageView>(Resource.Id.userStats_topShowheaderElement_clearArtImageView));
			
	        // competitivness for first position
	        headerView.FindViewById<TextView>(Resource.Id.userStats_topShow_episodeWatched)!.Text = topShow.WatchedEpisodeLabel;
	        // Labels are copied from the view model as given; the header is added after the images
	        // are queued.
	        headerView.FindViewById<TextView>(Resource.Id.userStats_topShow_watchTime)!.Text = topShow.WatchedTimeLabel;
	        headerView.FindViewById<TextView>(Resource.Id.userStats_topShowheaderElement_index)!.Text = topShow.HumanIndex.ToString();

	        _lastMonthTopShowsContainer.AddView(headerView);
        }

        /// <summary>
        /// Draws one vertical bar per day of last month, with the episode count above each bar,
        /// plus first, middle and last date labels.
        /// </summary>
        private void FillLasthMonthBarChart()
        {
			if (_disposed)
			{
				return;
			}
			
			// I'll keep this even if I'm aware that height should be computed
			// but time is missing.
			_lastMonthBarChartContainer.SetMinimumHeight(240);
			if (!(_homeViewModel?.IsLastMonthStatsLoaded ?? false))
			{
				// While not loaded, a container with more than two children still holds a drawn
				// chart (one starting bar plus a bar per day), and it is kept as is.
				if (_lastMonthBarChartContainer.ChildCount > 2)
				{
					return;
				}
				_lastMonthChartEmptyPlaceholder.Visibility = ViewStates.Visible;
				return;
			}
			
			// Once loaded, the chart is rebuilt from scratch each time.
			_lastMonthBarChartContainer.RemoveAllViews();

			if (_homeViewModel?.UserStats is null)
			{
				_lastMonthChartEmptyPlaceholder.Visibility = ViewStates.Visible;
				return;
			}
			_lastMonthChartEmptyPlaceholder.Visibility = ViewStates.Gone;
			// The outer labels come from the first and last entries; an empty list leaves them
			// null.
			_lastMonthChartLastDateLabel.Text = _homeViewModel.UserStats.LastMonthExtendedInfos.LastOrDefault()?.WatchDate;
			_lastMonthChartFirstDateLabel.Text = _homeViewModel.UserStats.LastMonthExtendedInfos.FirstOrDefault()?.WatchDate;
			// The middle label reads the entry at index 15, the sixteenth day of the list.
			_lastMonthChartMiddleDateLabel.Text = _homeViewModel.UserStats.LastMonthExtendedInfos[15].WatchDate;

			// start to insert a starting bar
			View startingBar = new View(Context)
			{
				Background = new ColorDrawable(_labelColor),
				LayoutParameters = new LinearLayout.LayoutParams(1, 260),
			};

			// A 1 px wide, 260 px tall grey line marks the chart's left edge, 20 px taller than
			// the largest bar.
			_lastMonthBarChartContainer.AddView(startingBar);
			
			// Each day gets weight 1, so days share the width equally, e.g. 30 days each take one
			// thirtieth.
			for (int i = 0; i < _homeViewModel.UserStats.LastMonthExtendedInfos.Count; i++)
			{
				var item = _homeViewModel.UserStats.LastMonthExtendedInfos[i];
				
				var verticalLayout = new LinearLayout(Context)
				{
					Orientation = Orientation.Vertical,
					LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 1)
					{
						Weight = 1,
					}
				};
				// Bottom gravity makes the bars grow upward from a common baseline.
				verticalLayout.SetVerticalGravity(GravityFlags.Bottom);
				verticalLayout.SetHorizontalGravity(GravityFlags.Center);
				
				var progressView = new View(Context)
				{
					Background = _foregroundColorBackgroundDrawable,
				};
				
				// Percent scales the 240 px maximum, e.g. 0.5 gives 120 px and 1.0 gives 240 px,
				// the container's minimum height.
				int height = (int)(240.0f*item.Percent);
				var paramsProgressView = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, height);
				progressView.LayoutParameters = paramsProgressView;

				var textView = new LightTypeFacedTextView(Context)
				{
					Text = item.WatchedEpisodes,
					TextSize = 12,
					LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
				};
				textView.SetTextColor(_labelColor);

				// The label is added before the bar, so it sits just above the bar's top.
				verticalLayout.AddView(textView);
				verticalLayout.AddView(progressView);

				_lastMonthBarChartContainer.AddView(verticalLayout);
			}	
		}

		/// <summary>
		/// Builds the multi-line summary as HTML, with every count and duration wrapped in the
		/// theme accent colour.
		/// </summary>
		void FillSummary()
		{
			if (_homeViewModel?.UserStats is null)
			{
				return;
			}
			// build summary text view
			int rgb = (16777215 /*white*/ & ContextCompat.GetColor(Context, ThemeHelper.SelectedColor));
			// x6 pads to six lowercase hex digits, e.g. 0x00FF00 becomes #00ff00, which the font
			// tag accepts.
			string hexFormatted = $"#{rgb:x6}";
			var colorFb =
				$"<font color='{hexFormatted}'>";

			// The counts and times go in the strings' placeholders, in the accent colour.
			var stats = _homeViewModel.UserStats;
			// Each value is inserted into a translated format string, so the strings choose where
			// the coloured numbers appear.
			string Colored(object value) => colorFb + value + "</font>";
			var message = Colored(stats.TotalEpisodeWatchedCount) + " " +
			              string.Format(Translations.Home_UserStats_WatchTime_EpSeenIn_Text, Colored(stats.TotalWatchTime)) + "<br/>";
			message += string.Format(Translations.Home_UserStats_WatchTime_EpLeftToSeeIn_Text, Colored(stats.TotalNotWatchedEpisodeCount), Colored(stats.LefToWatchTime)) + "<br/>";
			message += string.Format(Translations.Home_UserStats_WatchTime_ShowNotStartedEpLeftToSeeIn_Text, Colored(stats.TotalNotWatchedAndNotStartedEpisodeCount), Colored(stats.NotStartedLeftToWatchTime)) + "<br/>";
			// The last three lines use format strings taken from UserStats, not from Translations.
			message += string.Format(stats.TotalShowCountSuffixLabel, Colored(stats.TotalShowCount)) + "<br/>";
			message += string.Format(stats.AllSeenShowCountSuffixLabel, Colored(stats.AllSeenShowCount)) + "<br/>";
			message += string.Format(stats.NotAllSeenShowCountSuffixLabel, Colored(stats.NotAllSeenShowCount));
			// From API 24 the flags overload is used with legacy mode; older devices use the
			// single-argument overload.
			var result = Build.VERSION.SdkInt >= BuildVersionCodes.N
				? Html.FromHtml(message, FromHtmlOptions.ModeLegacy)!
				: Html.FromHtml(message)!;
			_summaryTextView.TextFormatted = result;
		}

		/// <summary>
		/// Builds the one-line last-month summary the same way: coloured episode count, then the
		/// translated "seen in" text with the coloured watch time.
		/// </summary>
		private void FillLastMonthSummary()
		{
			// build summary text view
			int rgb = (16777215 /*white*/ & ContextCompat.GetColor(Context, ThemeHelper.SelectedColor));
			// Same alpha masking and six-digit hex colour as FillSummary.
			string hexFormatted = $"#{rgb:x6}";
			var colorFb =
				$"<font color='{hexFormatted}'>";

			var message = colorFb +
			              $"{_homeViewModel.UserStats.TotalEpisodeWatchedLastMonthCount.ToString()}</font> " +
			              string.Format(Translations.Home_UserStats_WatchTime_EpSeenIn_Text, colorFb + $"{_homeViewModel.UserStats.TotalEpisodeWatchedLastMonthWatchTime}</font>");
			var result = Build.VERSION.SdkInt >= BuildVersionCodes.N
				? Html.FromHtml(message, FromHtmlOptions.ModeLegacy)!
				: Html.FromHtml(message)!;
			// Only called from the IsLastMonthStatsLoaded handler, not from OnCreateView.
			_lastMontSummaryLineTextView.TextFormatted = result;
		}
		
		/// <summary>
		/// Looks up the content root and sets its initial visibility; it needs _swipeContainer to
		/// be assigned first.
		/// </summary>
		private void InitProgressBar(View toReturn)
		{
			_content = toReturn.FindViewById<View>(Resource.Id.userStats_content)!;
			ComputeProgressBarVisibility();
		}
		
		/// <summary>
		/// The swipe spinner mirrors IsLoadingUserStats, and the content stays hidden until
		/// IsUserStatsLoaded is true.
		/// </summary>
		private void ComputeProgressBarVisibility()
		{
			_swipeContainer.Refreshing = _homeViewModel.IsLoadingUserStats;
			_content.Visibility = _homeViewModel.IsUserStatsLoaded
				? ViewStates.Visible
				: ViewStates.Gone;
		}
		
		/// <summary>
		/// Sets the empty-state text, then shows it only when the view model reports no stats.
		/// </summary>
		private void InitEmptyPlaceholder(View toReturn)
		{
			_emptyPlaceholder = toReturn.FindViewById<TextView>(Resource.Id.userStats_emptyPlaceholder)!;
			_emptyPlaceholder.Text = Translations.Home_UserStats_EmptyPlaceHolder_Text;
			ComputeEmptyPlaceholderVisibility();
		}
		
		private void ComputeEmptyPlaceholderVisibility()
		{
			_emptyPlaceholder.Visibility = _homeViewModel.IsUserStatsEmpty
				? ViewStates.Visible
				: ViewStates.Gone;
		}

		/// <summary>
		/// Raising the flag before the base call means callbacks arriving during or after disposal
		/// return early.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			_disposed = true;
			base.Dispose(disposing);
		}

		/// <summary>
		/// The flag is raised first so callbacks queued before teardown exit early. The Picasso tag
		/// cancel then stops image loads that would still target this view.
		/// </summary>
		public override void OnDestroy()
		{
			_disposed = true;
			base.OnDestroy();
			Picasso.Picasso.Get().CancelTag(nameof(HomeView_UserStats));
			
			// last months show
			var lastMonthTempSubscriptions = _subscriptionsFillLastMonthTopShows;
			_subscriptionsFillLastMonthTopShows = null;
			if (lastMonthTempSubscriptions != null)
			{
				foreach (var sub in lastMonthTempSubscriptions)
				{
					sub.Dispose();
				}
			}
			// repart is disposed below
			var repartTempSubscriptions = _subscriptionsFillWholeTimeTopShows;
			_subscriptionsFillWholeTimeTopShows = null;
			if (repartTempSubscriptions != null)
			{
				foreach (var sub in repartTempSubscriptions)
				{
					sub.Dispose();
				}
			}
			// Detaching both handlers stops the view models from calling back into this fragment.
			_homeViewModel.PropertyChanged -= HomeViewModel_PropertyChanged;
			if (_previousUserStats != null)
			{
				_previousUserStats.PropertyChanged -= OnUserStatsPropertyChanged;
			}
		}

		/// <summary>
		/// Scrolls the view stored in Instance, the one created most recently, back to the top with
		/// animation; does nothing if it is unset.
		/// </summary>
		public void Reselect()
		{
			Instance?.mainScrollView?.SmoothScrollTo(0, 0);
		}
	}
}
