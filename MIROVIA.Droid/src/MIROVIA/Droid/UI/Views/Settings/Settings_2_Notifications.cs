/*
 * Builds the notification settings screen as a fragment. OnCreateView inflates the layout and
 * takes the view model from the hosting SettingsView activity. It then sets the captions, wires
 * two action buttons and two spinners bound to view model lists, and adds three switches that
 * write straight to LocalSettingsService. Spinner picks flow back into the view model's Selected
 * properties, and switch changes save the setting and send an analytics action. When the view
 * model replaces its delay list, OnViewModelPropertyChanged rebuilds the delay spinner; OnDestroy
 * detaches that handler.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.Widget;
using MIROVIA.Core.Common;
using MIROVIA.Droid.UI.Views.Home;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.Droid.UI.Services;

namespace MIROVIA.Droid.UI.Views.Settings
{
	public class Settings_2_Notifications : global::AndroidX.Fragment.App.Fragment
	{
		private global::MIROVIA.Core.ViewModels.Settings.SettingsViewModel _viewModel;

		private AndroidX.AppCompat.Widget.AppCompatSpinner _notifStyleChoiceSpinner;

		private AndroidX.AppCompat.Widget.AppCompatSpinner _notifDelayChoiceSpinner;

		private TextView _notificationStyleHeader;

		private TextView _testNotificationButton;

		private TextView _enableNotificationButton;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			var view = inflater.Inflate(Resource.Layout.settings_2_Notifications, null);

			// The cast requires the host activity to be a SettingsView; any other host throws
			// InvalidCastException here.
			_viewModel = ((SettingsView)Activity).ViewModel;
			// Removing before adding keeps a single subscription if the view is created again on
			// the same fragment instance; removing a handler that was never attached does nothing.
			_viewModel.PropertyChanged -= OnViewModelPropertyChanged;
			_viewModel.PropertyChanged += OnViewModelPropertyChanged;

			//texts
			view.FindViewById<TextView>(Resource.Id.settings_2_notifications_toastHeader).Text = Translations.Settings_ToastNotificationsHeader_Text.ToUpperInvariant();
			view.FindViewById<TextView>(Resource.Id.settings_2_notifications_notifDelayChoiceHeader).Text = Translations.Settings_Display_NotificationDelayHeader_Text.ToUpperInvariant();
			_testNotificationButton = view.FindViewById<TextView>(Resource.Id.settings_2_notifications_testNotificationButton);
			_testNotificationButton.Clickable = true;
			_testNotificationButton.Click += TestNotificationButton_Click;
			_testNotificationButton.Text = Translations.Notifications_Style_TestButton.ToUpperInvariant();
			_testNotificationButton.LongClickable = true;
			// A long press on either button clears the static
			// IsWarningForNotificationDisplayedOnce flag on AndroidNotificationsService and does
			// nothing else.
			_testNotificationButton.LongClick += (_, __) => { AndroidNotificationsService.IsWarningForNotificationDisplayedOnce = false; };
			_enableNotificationButton = view.FindViewById<TextView>(Resource.Id.settings_2_notifications_enableNotificationButton);
			_enableNotificationButton.Clickable = true;
			_enableNotificationButton.Click += EnableNotificationButton_Click;
			_enableNotificationButton.Text = Translations.Settings_EnableNotifications.ToUpperInvariant();
			_enableNotificationButton.LongClickable = true;
			_enableNotificationButton.LongClick += (_, __) => { AndroidNotificationsService.IsWarningForNotificationDisplayedOnce = false; };
			_notificationStyleHeader = view.FindViewById<TextView>(Resource.Id.settings_2_notifications_notifStyleChoiceHeader);
			_notificationStyleHeader.Text = Translations.Notifications_Settings_WhichStyleHeader.ToUpperInvariant();

			// Notification style spinner
			_notifStyleChoiceSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.settings_2_notifications_notifStyleChoice);
			_notifDelayChoiceSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.settings_2_notifications_notifDelayChoice);

			// This must run after the header, both spinners and the test button are found, because
			// it reads all four fields.
			SetNotifDelayVisibility();
			FillNotifStylesSpinner();
			// ElementAtOrDefault returns null for a position outside the list, so such a position
			// leaves the view model's choice unchanged instead of throwing.
			_notifStyleChoiceSpinner.ItemSelected += (_, sel) =>
			{
				var selectedStyle = _viewModel.AvailableNotificationStyles.ElementAtOrDefault(sel.Position);
				if (selectedStyle != null)
					_viewModel.SelectedNotificationStyle = selectedStyle;
			};

			// Notification delay spinner
			FillNotifDelayChoiceSpinner();
			_notifDelayChoiceSpinner.ItemSelected += (_, sel) =>
			{
				var selectedDelay = _viewModel.AvailableNotificationDelays.ElementAtOrDefault(sel.Position);
				if (selectedDelay != null)
					_viewModel.SelectedNotificationDelay = selectedDelay;
			};

			// Create notif for incoming episodes switch
			var createForIncomingEpisodes = view.FindViewById<SwitchCompat>(Resource.Id.settings_2_notifications_createNotifForIncomingEpisodes);
			createForIncomingEpisodes.Text = Translations.Settings_Notifications_CreateNotificationsForIncomingEpisodes_Text;
			RegularTypeFacedTextView.SetTypeface(createForIncomingEpisodes, false);
			// The saved value is set before CheckedChange is attached, so this first assignment
			// neither saves nor sends analytics.
			createForIncomingEpisodes.Checked = LocalSettingsService.Instance.Notifications_CreateForIncomingEpisodes;

			createForIncomingEpisodes.CheckedChange += (_, b) =>
			{
				LocalSettingsService.Instance.Notifications_CreateForIncomingEpisodes = b.IsChecked;
				ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Notifications_CreateForIncomingEpisodes");
				// The style and delay controls depend on this switch, so their visibility is
				// worked out again after each toggle.
				SetNotifDelayVisibility();
			};

			// Create notif for season release date announced switch
			var createForSeasonReleaseDateAnnounced = view.FindViewById<SwitchCompat>(Resource.Id.settings_2_notifications_createNotifForSeasonReleaseDateAnnounced);
			createForSeasonReleaseDateAnnounced.Text = Translations.Settings_Notifications_CreateNotificationsForSeasonReleaseDateAnnounced_Text;
			RegularTypeFacedTextView.SetTypeface(createForSeasonReleaseDateAnnounced, false);
			createForSeasonReleaseDateAnnounced.Checked = LocalSettingsService.Instance.Notifications_CreateForSeasonReleaseDateAnnounced;

			createForSeasonReleaseDateAnnounced.CheckedChange += (_, b) =>
			{
				LocalSettingsService.Instance.Notifications_CreateForSeasonReleaseDateAnnounced = b.IsChecked;
				ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Notifications_CreateForSeasonReleaseDateAnnounced");
				// SetNotifDelayVisibility reads only the incoming-episodes setting, so this toggle
				// by itself leaves the visibility as it was.
				SetNotifDelayVisibility();
			};

			// Create notif for show status change switch
			var createForShowStatusChange = view.FindViewById<SwitchCompat>(Resource.Id.settings_2_notifications_createNotifForShowStatusChange);
			createForShowStatusChange.Text = Translations.Settings_Notifications_CreateNotificationsForShowStatusChange_Text;
			RegularTypeFacedTextView.SetTypeface(createForShowStatusChange, false);
			createForShowStatusChange.Checked = LocalSettingsService.Instance.Notifications_CreateForShowStatusChange;

			createForShowStatusChange.CheckedChange += (_, b) =>
			{
				LocalSettingsService.Instance.Notifications_CreateForShowStatusChange = b.IsChecked;
				// Unlike the two switches above, this one does not touch the visibility of the
				// style and delay controls.
				ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Notifications_CreateForShowStatusChange");
			};

			return view;
		}

		private void TestNotificationButton_Click(object sender, EventArgs e)
		{
			// The task is discarded, so nothing awaits it and any exception it ends with is not
			// observed here.
			var _ = ServiceLocatorMirovia.NotificationsService.TestNotificationAsync();
		}

		private void EnableNotificationButton_Click(object sender, EventArgs e)
		{
			// Both requests go through static methods, in this order: notification permission
			// first, then exact alarm permission.
			AndroidNotificationsService.AskForNotificationPermission();
			AndroidNotificationsService.AskForExactAlarmPermission();
		}

		private void SetNotifDelayVisibility()
		{
			// Chained assignment: the header and the delay spinner become Visible when
			// incoming-episode notifications are on, and Gone (taking no layout space) when they
			// are off.
			_notificationStyleHeader.Visibility = _notifDelayChoiceSpinner.Visibility = LocalSettingsService.Instance.Notifications_CreateForIncomingEpisodes ? ViewStates.Visible : ViewStates.Gone;
			// Copying the header's state makes all four controls show and hide together.
			_notifStyleChoiceSpinner.Visibility = _testNotificationButton.Visibility = _notificationStyleHeader.Visibility;
		}
		private void FillNotifStylesSpinner()
		{
			// Each item is shown by its Label; the spinner positions follow the order of
			// AvailableNotificationStyles.
			var adapter = new SettingsSpinnerArrayAdapter<global::MIROVIA.Core.ViewModels.Settings.AvailableValue<bool>>
				(Context, _viewModel.AvailableNotificationStyles, i => i.Label, _notifStyleChoiceSpinner);
			adapter.SetDropDownViewResource(Resource.Layout.simple_spinner_dropdown_SubScreen);
			_notifStyleChoiceSpinner.Adapter = adapter;

			// The match is by Value, not by reference. For example, with styles whose Values are
			// false and true and a selected Value of true, the index is 1. A null
			// SelectedNotificationStyle would throw here.
			var choiceIndex = _viewModel.AvailableNotificationStyles.FindIndex(a => a.Value == _viewModel.SelectedNotificationStyle.Value);
			_notifStyleChoiceSpinner.SetSelection(choiceIndex);
		}

		private void FillNotifDelayChoiceSpinner()
		{
			var adapter = new SettingsSpinnerArrayAdapter<global::MIROVIA.Core.ViewModels.Settings.AvailableNotificationDelay>
				(Context, _viewModel.AvailableNotificationDelays, i => i.Label, _notifDelayChoiceSpinner);
			adapter.SetDropDownViewResource(Resource.Layout.simple_spinner_dropdown_SubScreen);
			_notifDelayChoiceSpinner.Adapter = adapter;

			// This is the same selection step as for styles, matched on the delay's Value.
			var choiceIndex = _viewModel.AvailableNotificationDelays.FindIndex(a => a.Value == _viewModel.SelectedNotificationDelay.Value);
			_notifDelayChoiceSpinner.SetSelection(choiceIndex);
		}


		/// <summary>
		/// Only a change to AvailableNotificationDelays is handled; all other property names are
		/// ignored.
		/// </summary>
		private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Refilling builds a new adapter over the new list and selects the current delay
			// again.
			if (e.PropertyName == nameof(global::MIROVIA.Core.ViewModels.Settings.SettingsViewModel.AvailableNotificationDelays))
				FillNotifDelayChoiceSpinner();
		}

		/// <summary>
		/// The view model belongs to the activity, so without this removal it would keep calling
		/// into this fragment's views after they are gone. The null check covers the case where
		/// OnCreateView never ran.
		/// </summary>
		public override void OnDestroy()
		{
			if (_viewModel != null)
				_viewModel.PropertyChanged -= OnViewModelPropertyChanged;

			base.OnDestroy();
		}
	}
}
