/*
 * Builds one page of the settings screen: a set of switches and dropdowns bound to persisted local
 * settings and to the settings view model owned by the hosting activity. OnCreateView inflates the
 * layout, sets the section headers and takes the view model from the host. It then wires each
 * control so that its starting state comes from LocalSettingsService.Instance or the view model,
 * and a user change writes back and usually reports an analytics action. The five spinners are
 * filled by helper methods that need both the view model and the spinner fields set first. A view
 * model property subscription rebuilds the auto-sync spinner when its choices change, and
 * OnDestroy removes that subscription.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using com.lorvavex.mirovia.Services.Calendar;
using Microsoft.AppCenter;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.Settings;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Views.Home;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;

namespace MIROVIA.Droid.UI.Views.Settings;

/// <summary>
/// Must be hosted by a SettingsView activity, because OnCreateView casts Activity to that type to
/// reach the shared view model.
/// </summary>
public class Settings_3_Various : Fragment
{
    /// <summary>
    /// Not owned by this fragment: it is the host activity's view model, read by every spinner
    /// handler, the Fill helpers and the property-change callback.
    /// </summary>
    private SettingsViewModel _viewModel;
    /// <summary>
    /// The spinners are kept as fields rather than locals because the Fill helpers and
    /// OnViewModelPropertyChanged reach them after OnCreateView has returned.
    /// </summary>
    private AppCompatSpinner _autoSyncChoiceSpinner;
    private AppCompatSpinner _backgroundSyncChoiceSpinner;
    private AppCompatSpinner _trackingTargetSpinner;
    private AppCompatSpinner _setAsSeenBehaviorSpinner;
    private AppCompatSpinner _whereToWatchSpinner;

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        base.OnCreateView(inflater, container, savedInstanceState);
        // Inflated with a null root, so the returned view is not attached here and its root layout
        // parameters are not resolved against the container.
        var view = inflater.Inflate(Resource.Layout.fragment_settings_various, null);

        // The header strings are upper-cased at runtime with the current culture, so translations
        // only need their normal casing.
        view.FindViewById<TextView>(Resource.Id.Settings_StatsHeader_HeaderText).Text = Translations.Settings_StatsHeader_Text.ToUpper();
        view.FindViewById<TextView>(Resource.Id.Settings_SyncSubGroup_HeaderText).Text = Translations.Settings_SubGroup_Synchronisation_Text.ToUpper();
        view.FindViewById<TextView>(Resource.Id.Settings_Notations_HeaderText).Text = Translations.Settings_NotationsHeader_Text.ToUpper();
        view.FindViewById<TextView>(Resource.Id.Settings_BackgroundSyncHeader_HeaderText).Text = Translations.Settings_BackgroundSyncHeader_Text.ToUpper();
        view.FindViewById<TextView>(Resource.Id.Settings_LinkWidgetHeader_HeaderText).Text = Translations.Settings_WidgetHeader.ToUpper();
        view.FindViewById<TextView>(Resource.Id.Settings_AnalyticsHeader_HeaderText).Text = Translations.Settings_AnalyticsHeader.ToUpper();

        // This has to happen before any Fill helper runs, since each of them reads lists and
        // selected values from _viewModel.
        _viewModel = ((SettingsView)Activity).ViewModel;
        // Removing before adding keeps a single subscription when OnCreateView runs again on the
        // same fragment instance; removing a handler that is not attached does nothing.
        _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
        _viewModel.PropertyChanged += OnViewModelPropertyChanged;

        #region Calendar
        var targetSwitch = view.FindViewById<SwitchCompat>(Resource.Id.Settings_SynchroSync_Switch);
        targetSwitch.Text = MIROVIA.i18n.Translations.Settings_CalendarSync_Text;
        RegularTypeFacedTextView.SetTypeface(targetSwitch);
        targetSwitch.Checked = LocalSettingsService.Instance.Calendar_SyncEnabled;
        // The purchase check runs before anything is stored. Without the entitlement, both the
        // stored setting and the switch are forced off and a message is shown, so sync cannot be
        // turned on.
        targetSwitch.CheckedChange += (calendarSwitch, b) =>
        {
            if (!ServiceLocatorMirovia.InAppPurchaseManager.ShouldLetYouSyncCalendar)
            {
                LocalSettingsService.Instance.Calendar_SyncEnabled = false;
                ((SwitchCompat)calendarSwitch).Checked = false;
                ServiceLocatorMirovia.MessageService.DisplayUICustomizeNeededAsync();
                return;
            }

            ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Calendar_SyncEnabled");
            // The flag is saved before the permission check. Without calendar permission, this
            // handler only asks for it and neither fills nor disables the calendar.
            LocalSettingsService.Instance.Calendar_SyncEnabled = b.IsChecked;
            if (DroidCalendarService.HaveCalendarPermissions(Activity))
            {
                // FillAsync and DisableAsync are started without being awaited, so the switch
                // handler returns before the calendar work completes.
                if (LocalSettingsService.Instance.Calendar_SyncEnabled) ServiceLocatorMirovia.CalendarService.FillAsync(); else ServiceLocatorMirovia.CalendarService.DisableAsync();
            }
            else
            {
                DroidCalendarService.AskPemissionIfNeeded(Activity);
            }
        };
        #endregion

        #region Rate
        targetSwitch = view.FindViewById<SwitchCompat>(Resource.Id.Settings_AppRating_Switch);
        targetSwitch.Text = MIROVIA.i18n.Translations.Settings_RaterAfterWatchedHeader_Text;
        RegularTypeFacedTextView.SetTypeface(targetSwitch);
        targetSwitch.Checked = LocalSettingsService.Instance.AskToRateAfterEpisodeWatched;
        // Same pattern as the remaining plain switches: report the action, then persist the new
        // checked state directly to local settings.
        targetSwitch.CheckedChange += (_, b) =>
        {
            ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "AskToRateAfterEpisodeWatched");
            LocalSettingsService.Instance.AskToRateAfterEpisodeWatched = b.IsChecked;
        };
        #endregion

        #region Hide Ratings
        targetSwitch = view.FindViewById<SwitchCompat>(Resource.Id.Settings_Various_HideRatingsForNotYetRatedItem_Switch);
        targetSwitch.Text = Translations.Settings_HideRatingsOfNotYetRatedItems;
        RegularTypeFacedTextView.SetTypeface(targetSwitch);
        targetSwitch.Checked = LocalSettingsService.Instance.HideRatingsOfNotYetRatedItems;
        targetSwitch.CheckedChange += (_, b) =>
        {
            ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "HideRatingsOfNotYetRatedItems");
            LocalSettingsService.Instance.HideRatingsOfNotYetRatedItems = b.IsChecked;
        };
        #endregion

        #region Previous episdoes
        targetSwitch = view.FindViewById<SwitchCompat>(Resource.Id.Settings_Episodes_SetPreviousAsSeenToo_Switch);
        targetSwitch.Text = MIROVIA.i18n.Translations.Setting_Episodes_SetPreviousEpisodeAsSeenToo;
        RegularTypeFacedTextView.SetTypeface(targetSwitch);
        targetSwitch.Checked = LocalSettingsService.Instance.AskToSetPreviousEpisodeAsWatchedWhenTheyExist;
        targetSwitch.CheckedChange += (_, b) =>
        {
            ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "AskToSetPreviousEpisodeAsWatchedWhenTheyExist");
            LocalSettingsService.Instance.AskToSetPreviousEpisodeAsWatchedWhenTheyExist = b.IsChecked;
        };
        #endregion

        #region Anime Recommendations
        targetSwitch = view.FindViewById<SwitchCompat>(Resource.Id.Settings_Various_RemoveAnimeFromRecommentations_Switch);
        targetSwitch.Text = MIROVIA.i18n.Translations.Settings_Various_RemoveAnimeFromRecommendations;
        RegularTypeFacedTextView.SetTypeface(targetSwitch);
        targetSwitch.Checked = LocalSettingsService.Instance.RemoveAnimeFromRecommendations;
        targetSwitch.CheckedChange += (_, b) =>
        {
            ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "RemoveAnimeFromRecommendations");
            LocalSettingsService.Instance.RemoveAnimeFromRecommendations = b.IsChecked;
        };
        #endregion

        #region Movies date
        targetSwitch = view.FindViewById<SwitchCompat>(Resource.Id.Settings_Various_SetMoviesWatchedAtCurrentDate_Switch);
        targetSwitch.Text = Translations.Settings_Various_SetAsWatchedAtCurrentDateForMovie;
        RegularTypeFacedTextView.SetTypeface(targetSwitch);
        targetSwitch.Checked = LocalSettingsService.Instance.Movies_SetAsWatchedAtCurrentDate;
        targetSwitch.CheckedChange += (_, b) =>
        {
            ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Movies_SetAsWatchedAtCurrentDate");
            LocalSettingsService.Instance.Movies_SetAsWatchedAtCurrentDate = b.IsChecked;
        };
        #endregion

        #region shows to start
        targetSwitch = view.FindViewById<SwitchCompat>(Resource.Id.Settings_Various_WidgetIncludeShowsToStart_Switch);
        targetSwitch.Text = Translations.Settings_WidgetCounterIncludesShowsToStart;
        RegularTypeFacedTextView.SetTypeface(targetSwitch);
        targetSwitch.Checked = LocalSettingsService.Instance.IsWidgetCounterIncludingShowsToStart;
        targetSwitch.CheckedChange += (_, b) =>
        {
            ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "IsWidgetCounterIncludingShowsToStart");
            LocalSettingsService.Instance.IsWidgetCounterIncludingShowsToStart = b.IsChecked;
            // Widgets are refreshed right away so their counter reflects the new inclusion rule
            // without waiting for the next scheduled update.
            WidgetManager.UpdateWidgets(Context, true);
        };
        #endregion

        #region Tracking target
        var trackingTarget = view.FindViewById<TextView>(Resource.Id.Settings_TrackingTarget_Text);
        trackingTarget.Text = Translations.Settings_Data_TrackingTargetLabel;

        _trackingTargetSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.Settings_TrackingTarget_Spinner);
        FillTrackingTargetsChoiceSpinner();
        // ElementAtOrDefault returns null for a position outside the list, so such a selection is
        // ignored instead of throwing. The event may also fire for the initial selection, which
        // simply writes back the current item.
        _trackingTargetSpinner.ItemSelected += (_, sel) =>
        {
            var selectedItem = _viewModel.AvailableTrackingTargets.ElementAtOrDefault(sel.Position);
            if (selectedItem is not null)
            {
                _viewModel.SelectedTrackingTarget = selectedItem;
            }

        };
        #endregion
        #region Where To Watch
        var explanationWhereToWatch = view.FindViewById<TextView>(Resource.Id.Settings_WhereToWatch_Text);
        // The label is lower-cased invariantly and then passed through Capitalize, unlike the
        // other labels, which are used as translated.
        explanationWhereToWatch.Text = Translations.EpisodeDetails_WhereToWatchSettingsName.ToLowerInvariant().Capitalize();

        _whereToWatchSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.Settings_WhereToWatch_Spinner);
        FillWhereToWatchSpinner();
        _whereToWatchSpinner.ItemSelected += (_, sel) =>
        {
            // Same guarded lookup as the tracking-target spinner, but it reads
            // AvailableWhereToWatchs and writes SelectedWhereToWatch.
            var selectedItem = _viewModel.AvailableWhereToWatchs.ElementAtOrDefault(sel.Position);
            if (selectedItem is not null)
            {
                _viewModel.SelectedWhereToWatch = selectedItem;
            }
        };
        #endregion
        #region Set As seen behavior
        var explanationSetAsSeenBehavior = view.FindViewById<TextView>(Resource.Id.Settings_SetAsSeenBehavior_Text);
        explanationSetAsSeenBehavior.Text = MIROVIA.i18n.Translations.Settings_SetAsSeenBehavior_Text;
        _setAsSeenBehaviorSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.Settings_SetAsSeenBehavior_Spinner);

        FillSetAsSeenActionChoiceSpinner();
        _setAsSeenBehaviorSpinner.ItemSelected += (_, sel) =>
        {
            // Positions map one-to-one onto AvailableSetAsSeenActions because the adapter in
            // FillSetAsSeenActionChoiceSpinner is built from that same list.
            var selectedItem = _viewModel.AvailableSetAsSeenActions.ElementAtOrDefault(sel.Position);
            if (selectedItem is not null)
            {
                _viewModel.SelectedSetAsSeenAction = selectedItem;
            }
        };
        #endregion
        #region Background Sync
        var explanationFrequenciesText = view.FindViewById<TextView>(Resource.Id.Settings_BackgroundSync_Frequencies_Text);
        explanationFrequenciesText.Text = MIROVIA.i18n.Translations.Settings_BackgroundSyncFrequency_Text;

        _backgroundSyncChoiceSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.Settings_BackgroundSync_Choice_Spinner);
        FillBackgroundSyncChoiceSpinner();
        _backgroundSyncChoiceSpinner.ItemSelected += (_, sel) =>
        {
            // AvailableAvailableBackgroundSyncFrequencies is the same list the adapter was built
            // from, so the position indexes the frequency that was tapped.
            var selectedFrequency = _viewModel.AvailableAvailableBackgroundSyncFrequencies.ElementAtOrDefault(sel.Position);
            if (selectedFrequency is not null)
            {
                _viewModel.SelectedBackgroundSyncFrequency = selectedFrequency;
            }
        };
        // The chained assignment gives the label and the frequency spinner the same starting
        // visibility from the stored background-sync flag. Gone also frees their layout space.
        explanationFrequenciesText.Visibility = _backgroundSyncChoiceSpinner.Visibility = LocalSettingsService.Instance.BackgroundSync_IsBackgroundSyncEnabled ? ViewStates.Visible : ViewStates.Gone;

        // Despite its variable name, this is the Wi-Fi-only switch. It is captured by the
        // background-sync handler below so that it can be shown or hidden together with the
        // frequency controls.
        var bgEnabledSwitch = view.FindViewById<SwitchCompat>(Resource.Id.Settings_BackgroundSync_WifiOnly_Switch);
        bgEnabledSwitch.Text = MIROVIA.i18n.Translations.Settings_BackgroundSync_WifiOnly;
        RegularTypeFacedTextView.SetTypeface(bgEnabledSwitch);
        bgEnabledSwitch.Checked = LocalSettingsService.Instance.BackgroundSync_WifiOnly;
        bgEnabledSwitch.CheckedChange += (_, b) =>
        {
            // Here the setting is stored before the analytics action is sent; in most other plain
            // switches the order is reversed.
            LocalSettingsService.Instance.BackgroundSync_WifiOnly = b.IsChecked;
            ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "BackgroundSync_WifiOnly");
        };

        var switchBgSync = view.FindViewById<SwitchCompat>(Resource.Id.Settings_BackgroundSync_Switch);
        switchBgSync.Text = MIROVIA.i18n.Translations.Settings_BackgroundSyncEnabled_Text;
        RegularTypeFacedTextView.SetTypeface(switchBgSync);
        switchBgSync.Checked = LocalSettingsService.Instance.BackgroundSync_IsBackgroundSyncEnabled;
        switchBgSync.CheckedChange += (_, b) =>
        {
            // The stored flag changes first. After that, the Wi-Fi-only switch, the frequency
            // label and the spinner all become visible or gone together through one chained
            // assignment.
            LocalSettingsService.Instance.BackgroundSync_IsBackgroundSyncEnabled = b.IsChecked;
            ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "BackgroundSync_IsBackgroundSyncEnabled");
            bgEnabledSwitch.Visibility = explanationFrequenciesText.Visibility = _backgroundSyncChoiceSpinner.Visibility = b.IsChecked ? ViewStates.Visible : ViewStates.Gone;
        };

        // This spinner is also rebuilt later by OnViewModelPropertyChanged whenever the view model
        // raises a change for AvailableSyncTriggers.
        _autoSyncChoiceSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.Settings_AutoSync_Choice_Spinner);
        FillAutoSyncChoiceSpinner();
        _autoSyncChoiceSpinner.ItemSelected += (_, sel) =>
        {
            // The lookup reads the list live from the view model, so after a rebuild it matches
            // the rebuilt adapter's positions.
            var selectedConfiguration = _viewModel.AvailableSyncTriggers.ElementAtOrDefault(sel.Position);
            if (selectedConfiguration is not null)
            {
                _viewModel.SelectedSyncTrigger = selectedConfiguration;
            }
        };
        #endregion
        #region Stats
        targetSwitch = view.FindViewById<SwitchCompat>(Resource.Id.Settings_Stats_IgnoreDaysHigherThan20_Switch);
        targetSwitch.Text = Translations.Settings_Stats_IgnoreDaysHigherThan20_Text;
        RegularTypeFacedTextView.SetTypeface(targetSwitch);
        // The starting state comes from local settings, but changes go through the view model
        // property rather than directly to LocalSettingsService.
        targetSwitch.Checked = LocalSettingsService.Instance.Stats_IgnoreDaysHigherThan20;
        targetSwitch.CheckedChange += (_, b) =>
        {
            _viewModel.IgnoreDaysHigherThan20 = b.IsChecked;
            ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Stats_IgnoreDaysHigherThan20");
        };
        #endregion

        #region Data
        targetSwitch = view.FindViewById<SwitchCompat>(Resource.Id.Settings_Data_MarkBatchAsSeenALongTimeAgo_Switch);
        targetSwitch.Text = Translations.Settings_Data_MarkBatchAsSeenALongTimeAgo_Text;
        RegularTypeFacedTextView.SetTypeface(targetSwitch);
        targetSwitch.Checked = LocalSettingsService.Instance.Data_SetAsMarkedALongTimeAgoWhenDoingBatch;
        targetSwitch.CheckedChange += (_, b) =>
        {
            // Like the stats switch, this writes through the view model, while its initial checked
            // state is read from local settings.
            _viewModel.Data_SetAsMarkedALongTimeAgoWhenDoingBatch = b.IsChecked;
            ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Data_SetAsMarkedALongTimeAgoWhenDoingBatch");
        };

        targetSwitch = view.FindViewById<SwitchCompat>(Resource.Id.Settings_FutureEpisodesVisible);
        targetSwitch.Text = Translations.Settings_Data_LetMeMarkNotAiredEpisodeAsSeen_Text;
        RegularTypeFacedTextView.SetTypeface(targetSwitch);
        targetSwitch.Checked = LocalSettingsService.Instance.Display_LetMeMarkNotAiredEpisodeAsSeen;
        targetSwitch.CheckedChange += (_, b) =>
        {
            // Unlike the two switches above, this one persists straight to LocalSettingsService.
            LocalSettingsService.Instance.Display_LetMeMarkNotAiredEpisodeAsSeen = b.IsChecked;
            ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Display_LetMeMarkNotAiredEpisodeAsSeen");
        };
        #endregion
        #region Analytics
        targetSwitch = view.FindViewById<SwitchCompat>(Resource.Id.Settings_Analytics_DisableAnalytics_Switch);
        targetSwitch.Text = Translations.Settings_Data_DisableTelemetry_Text;
        RegularTypeFacedTextView.SetTypeface(targetSwitch);
        targetSwitch.Checked = LocalSettingsService.Instance.Analytics_DisableTelemetry;
        targetSwitch.CheckedChange += (_, b) =>
        {
            LocalSettingsService.Instance.Analytics_DisableTelemetry = b.IsChecked;
            ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Analytics_DisableTelemetry");
            // The AppCenter SDK's enabled state is set to the inverse of the stored flag, so a
            // checked switch (telemetry disabled) gives SetEnabledAsync(false). The call is not
            // awaited, and the analytics action is sent before it.
            AppCenter.SetEnabledAsync(!LocalSettingsService.Instance.Analytics_DisableTelemetry);
        };
        #endregion
        #region ADVANCED
        targetSwitch = view.FindViewById<SwitchCompat>(Resource.Id.Settings_Various_ForceAds_Switch);
        targetSwitch.Text = Translations.Settings_Various_ForceAdsDisplay_Text;
        RegularTypeFacedTextView.SetTypeface(targetSwitch);
        targetSwitch.Checked = LocalSettingsService.Instance.Ads_IsDisplayForced;
        targetSwitch.CheckedChange += (_, b) =>
        {
            LocalSettingsService.Instance.Ads_IsDisplayForced = b.IsChecked;
            ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Ads_IsDisplayForced");
        };

        targetSwitch = view.FindViewById<SwitchCompat>(Resource.Id.Settings_FullScreenMode_Switch);
        targetSwitch.Text = Translations.Settings_Various_DisplayAppFullScreen_Text;
        RegularTypeFacedTextView.SetTypeface(targetSwitch);
        targetSwitch.Checked = LocalSettingsService.Instance.Various_DisplayAppInFullscreen;
        targetSwitch.CheckedChange += (_, b) =>
        {
            LocalSettingsService.Instance.Various_DisplayAppInFullscreen = b.IsChecked;
            ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Various_DisplayAppInFullscreen");
            // The fullscreen flag is applied to the host window immediately, as well as being
            // stored. The null-conditional operators skip the call when the fragment is not
            // attached or has no window.
            if (!LocalSettingsService.Instance.Various_DisplayAppInFullscreen)
            {
                Activity?.Window?.ClearFlags(WindowManagerFlags.Fullscreen);
            }
            else
            {
                Activity?.Window?.AddFlags(WindowManagerFlags.Fullscreen);
            }
        };

        targetSwitch = view.FindViewById<SwitchCompat>(Resource.Id.Settings_LockRotation_Switch);
        targetSwitch.Text = Translations.Settings_DisplayLockRotation_Text;
        RegularTypeFacedTextView.SetTypeface(targetSwitch);
        targetSwitch.Checked = LocalSettingsService.Instance.Settings_Display_LockRotation;
        targetSwitch.CheckedChange += (_, b) =>
        {
            ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Settings_Display_LockRotation");
            // Only the preference is stored here; this handler does not change the current screen
            // orientation.
            LocalSettingsService.Instance.Settings_Display_LockRotation = b.IsChecked;
        };
        #endregion

        return view;
    }
    /// <summary>
    /// Builds an adapter over the view model's list, showing each item's Label, and then selects
    /// the entry whose Value equals the current selection. For example, if the list holds values
    /// [a, b, c] and SelectedWhereToWatch.Value is b, FindIndex gives 1 and the spinner shows the
    /// second item.
    /// </summary>
    private void FillWhereToWatchSpinner()
    {
        var dataSetAdapter = new SettingsSpinnerArrayAdapter<AvailableValue<string>>(Context, _viewModel.AvailableWhereToWatchs, i => i.Label, spinner: _whereToWatchSpinner, textviewCusto: null);
        dataSetAdapter.SetDropDownViewResource(Resource.Layout.support_simple_spinner_dropdown_item);
        _whereToWatchSpinner.Adapter = dataSetAdapter;

        // SelectedWhereToWatch must be non-null, or reading its Value throws. FindIndex returns -1
        // when no item matches, and that value goes to SetSelection unchanged.
        var index = _viewModel.AvailableWhereToWatchs.FindIndex(a => a.Value == _viewModel.SelectedWhereToWatch.Value);
        _whereToWatchSpinner.SetSelection(index);
    }

    /// <summary>
    /// Same fill-and-preselect steps as FillWhereToWatchSpinner, applied to the set-as-seen actions
    /// and their currently selected action.
    /// </summary>
    void FillSetAsSeenActionChoiceSpinner()
    {
        var dataSetAdapter = new SettingsSpinnerArrayAdapter<AvailableSetAsSeenAction>(Context, _viewModel.AvailableSetAsSeenActions, i => i.Label, spinner: _setAsSeenBehaviorSpinner, textviewCusto: null);
        dataSetAdapter.SetDropDownViewResource(Resource.Layout.support_simple_spinner_dropdown_item);
        _setAsSeenBehaviorSpinner.Adapter = dataSetAdapter;

        var index = _viewModel.AvailableSetAsSeenActions.FindIndex(a => a.Value == _viewModel.SelectedSetAsSeenAction.Value);
        _setAsSeenBehaviorSpinner.SetSelection(index);
    }

    /// <summary>
    /// Preselects the tracking target whose Value equals SelectedTrackingTarget.Value;
    /// SelectedTrackingTarget has to be set before this runs.
    /// </summary>
    private void FillTrackingTargetsChoiceSpinner()
    {
        var dataSetAdapter = new SettingsSpinnerArrayAdapter<AvailableTrackingTarget>(Context, _viewModel.AvailableTrackingTargets, i => i.Label, spinner: _trackingTargetSpinner, textviewCusto: null);
        dataSetAdapter.SetDropDownViewResource(Resource.Layout.support_simple_spinner_dropdown_item);
        _trackingTargetSpinner.Adapter = dataSetAdapter;

        var index = _viewModel.AvailableTrackingTargets.FindIndex(a => a.Value == _viewModel.SelectedTrackingTarget.Value);
        _trackingTargetSpinner.SetSelection(index);
    }

    /// <summary>
    /// Fills the frequency spinner from AvailableAvailableBackgroundSyncFrequencies and preselects
    /// the stored frequency. It runs even while the spinner is hidden, so the spinner is ready when
    /// it is shown.
    /// </summary>
    private void FillBackgroundSyncChoiceSpinner()
    {
        var dataSetAdapter = new SettingsSpinnerArrayAdapter<AvailableBackgroundSyncFrequency>(Context, _viewModel.AvailableAvailableBackgroundSyncFrequencies, i => i.Label, spinner: _backgroundSyncChoiceSpinner, textviewCusto: null);
        dataSetAdapter.SetDropDownViewResource(Resource.Layout.support_simple_spinner_dropdown_item);
        _backgroundSyncChoiceSpinner.Adapter = dataSetAdapter;

        var index = _viewModel.AvailableAvailableBackgroundSyncFrequencies.FindIndex(a => a.Value == _viewModel.SelectedBackgroundSyncFrequency.Value);
        _backgroundSyncChoiceSpinner.SetSelection(index);
    }

    /// <summary>
    /// Can run more than once. Each call replaces the spinner's adapter with a new one built from
    /// the current AvailableSyncTriggers, and then reselects SelectedSyncTrigger.
    /// </summary>
    private void FillAutoSyncChoiceSpinner()
    {
        var dataSetAdapter = new SettingsSpinnerArrayAdapter<AvailableSyncTrigger>(Context, _viewModel.AvailableSyncTriggers, i => i.Label, spinner: _autoSyncChoiceSpinner, textviewCusto: null);
        dataSetAdapter.SetDropDownViewResource(Resource.Layout.support_simple_spinner_dropdown_item);
        _autoSyncChoiceSpinner.Adapter = dataSetAdapter;

        var index = _viewModel.AvailableSyncTriggers.FindIndex(a => a.Value == _viewModel.SelectedSyncTrigger.Value);
        _autoSyncChoiceSpinner.SetSelection(index);
    }

    /// <summary>
    /// Only a change to AvailableSyncTriggers triggers a rebuild. The other spinners keep the lists
    /// they received in OnCreateView.
    /// </summary>
    void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(_viewModel.AvailableSyncTriggers))
        {
            FillAutoSyncChoiceSpinner();
        }
    }

    /// <summary>
    /// The view model lives with the host activity and can outlive this fragment. Without removing
    /// the subscription, later changes would still call into a destroyed fragment and rebuild its
    /// spinner. The null check covers a fragment that was destroyed before OnCreateView ran.
    /// </summary>
    public override void OnDestroy()
    {
        if (_viewModel != null)
        {
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }
        base.OnDestroy();
    }
}
