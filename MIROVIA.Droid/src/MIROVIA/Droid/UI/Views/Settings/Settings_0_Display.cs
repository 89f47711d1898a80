/*
 * Builds the display-settings screen: one inflated layout where each spinner is bound to a pair of
 * lists on the activity's SettingsViewModel, and each switch is bound to a flag in
 * LocalSettingsService. For every spinner, OnCreateView sets the header text, attaches an
 * ItemSelected handler, and then calls a Fill helper. That helper builds an adapter over the
 * view-model list and selects the entry that matches the current choice. Each handler maps the
 * picked position back into the same list and writes the result to the view model. Each switch
 * starts from the stored flag, sends an analytics action when toggled, and then writes the new
 * state back. The fragment subscribes to the view model's PropertyChanged while it builds its view
 * and unsubscribes in OnDestroy.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.Settings;
using MIROVIA.Droid.UI.Views.Home;
using MIROVIA.Helpers.IOC;
using MIROVIA.Domain.Enums;
using MIROVIA.i18n;

namespace MIROVIA.Droid.UI.Views.Settings
{
    /// <summary>
    /// Fragment shown inside SettingsView; it owns no settings state of its own and reads and
    /// writes everything through the shared view model and LocalSettingsService.Instance.
    /// </summary>
    public class Settings_0_Display : Fragment
    {
        #region Fields

        /// <summary>
        /// View model borrowed from the host SettingsView in OnCreateView; every spinner handler
        /// and Fill helper reads its Available* lists and Selected* values, so it must be set
        /// before any of them runs.
        /// </summary>
        SettingsViewModel _viewModel;

        /// <summary>
        /// Spinners are kept as fields rather than locals because the Fill helpers, and
        /// OnViewModelPropertyChanged for the sort spinner, reach them after OnCreateView has
        /// returned; each one is only assigned when OnCreateView looks it up.
        /// </summary>
        AppCompatSpinner _sortGroupsWithEpisodeToSeeSpinner;
        AppCompatSpinner _sortGroupsWithNoEpisodeToSeeSpinner;
        AppCompatSpinner _translationSpinner;
        AppCompatSpinner _dateFormatSpinner;
        AppCompatSpinner _appSectionPositionSpinner;
        AppCompatSpinner _translationDataSpinner;
        AppCompatSpinner _startupPageSpinner;
        AppCompatSpinner _episodeNumberFormatSpinner;
        AppCompatSpinner _sortCommentsSpinner;
        AppCompatSpinner _sortEpisodesSpinner;
        AppCompatSpinner _movieStartupPageSpinner;
        AppCompatSpinner _showDetailsPageStartupPageSpinner;
        AppCompatSpinner _seasonCollapsingModeSpinner;
        AppCompatSpinner _homeGridModeItemsByRowSpinner;
        #endregion

        /// <summary>
        /// Builds the whole screen in one pass: inflate, subscribe to the view model, then handle
        /// each control in turn with its header text, its handler, and either its Fill helper
        /// (spinners) or its stored checked state (switches). Within each spinner block the order
        /// matters, because the Fill helper reads the spinner field that the line above it assigns.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base result is discarded; the view returned at the end is the layout inflated
            // below.
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflated with no parent; the fragment host attaches the returned view itself.
            var view = inflater.Inflate(Resource.Layout.settings_display, null);
            // Requires the host activity to be a SettingsView; with any other activity this cast
            // throws InvalidCastException before any control is set up.
            this._viewModel = ((SettingsView)Activity).ViewModel;

            // Removing before adding keeps exactly one subscription when OnCreateView runs again
            // for the same fragment and view model, for example after its view is recreated, so
            // FillSortSpinner is not triggered twice per change.
            this._viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            this._viewModel.PropertyChanged += OnViewModelPropertyChanged;

            #region Setup

            // Section headers are uppercased with ToUpperInvariant, so the casing does not depend
            // on the device culture; the string.Format("{0}", ...) wrapper only converts the
            // translation to a string.
            view.FindViewById<TextView>(Resource.Id.settings_AndroidLauncherHeader).Text = string.Format("{0}", Translations.HomeNavigationSystem_Responsive_Header).ToUpperInvariant();
            view.FindViewById<TextView>(Resource.Id.settings_sortOption).Text = string.Format("{0}", Translations.Settings_SortHeader_Text).ToUpperInvariant();
            view.FindViewById<TextView>(Resource.Id.settings_translationAppChoice).Text = string.Format("{0}", Translations.Settings_Display_TranslationsHeader_Text).ToUpperInvariant();
            view.FindViewById<TextView>(Resource.Id.settings_display).Text = string.Format("{0}", Translations.Settings_DisplayHeader_Text).ToUpperInvariant();
            view.FindViewById<TextView>(Resource.Id.settings_AppSectionsHeader).Text = string.Format("{0}", Translations.Settings_AppSection_Text).ToUpperInvariant();
            view.FindViewById<TextView>(Resource.Id.Settings_CollapsingSectionHeader).Text = string.Format("{0}", Translations.Settings_CollapsingSectionHeader).ToUpperInvariant();
            view.FindViewById<TextView>(Resource.Id.settings_MainListsConfigHeader).Text = string.Format("{0}", Translations.Settings_DisplayMainListsConfigHeader).ToUpperInvariant();

            _appSectionPositionSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.settings_AppSectionsPositions);
            // Spinner positions are read as indexes into the same list the adapter was built from,
            // so position 2 always means the third entry of AvailableHomeNavigationSystems.
            _appSectionPositionSpinner.ItemSelected += (s, sel) =>
            {
                // ElementAtOrDefault returns null instead of throwing when the position is outside
                // the list, for example -1 or a stale position after the list shrinks, and the
                // null check below then leaves the setting untouched.
                var newNavType = _viewModel.AvailableHomeNavigationSystems.ElementAtOrDefault(sel.Position);

                if (newNavType != null)
                    _viewModel.SelectedHomeNavigationSystem = newNavType;
            };
            // Runs after the handler is attached, so any selection the spinner reports once its
            // adapter and selection are set passes through the handler and writes back the same
            // entry.
            FillAppSectionPositionSpinner();

            // Option labels end with " :", unlike the uppercased section headers above.
            view.FindViewById<TextView>(Resource.Id.settings_sortGroupsWithEpisodeToSeeHeader).Text = string.Format("{0}", Translations.Settings_SortHeaderWithEpToSee_Text) + " :";
            _sortGroupsWithEpisodeToSeeSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.settings_sortGroupsWithEpisodeToSeeSpinner);
            _sortGroupsWithEpisodeToSeeSpinner.ItemSelected += (s, sel) =>
            {
                // The two group-sort spinners share the AvailableSorts list but write different
                // properties. The same position picked in each can therefore set SelectedSort and
                // SelectedSortForGroupsWithNoEpisodeToSee to the same entry independently.
                var newSort = _viewModel.AvailableSorts.ElementAtOrDefault(sel.Position);

                // Unlike the language, date and startup-page spinners further down, the sort
                // spinners assign without comparing Value, so picking the current entry still
                // assigns it again.
                if (newSort != null)
                    _viewModel.SelectedSort = newSort;
            };
            FillSortSpinner();

            // Kept in a local because the season-collapsing switch further down shows or hides
            // this header together with _seasonCollapsingModeSpinner.
            var settings_Display_SeasonCollapsingModeHeader = view.FindViewById<TextView>(Resource.Id.settings_Display_SeasonCollapsingModeHeader);
            settings_Display_SeasonCollapsingModeHeader.Text = string.Format("{0}", Translations.Settings_SeasonCollapsingMode_Header) + " :";
            _seasonCollapsingModeSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.settings_seasonCollapsingMode_Spinner);
            _seasonCollapsingModeSpinner.ItemSelected += (s, sel) =>
            {
                var newSort = _viewModel.AvailableSeasonCollapsingModes.ElementAtOrDefault(sel.Position);

                if (newSort != null)
                    _viewModel.SelectedSeasonCollapsingMode = newSort;
            };
            // The spinner is filled even while it is hidden; the switch near the end of this
            // method sets its visibility.
            FillSeasonCollapsingModeSpinner();

            // The comment-sort and episode-sort labels get neither the " :" suffix nor
            // uppercasing.
            view.FindViewById<TextView>(Resource.Id.settings_sortCommentHeader).Text = string.Format("{0}", Translations.Settings_SortCommentHeader);
            _sortCommentsSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.settings_sortCommentSpinner);
            _sortCommentsSpinner.ItemSelected += (s, sel) =>
            {
                var newSort = _viewModel.AvailableCommentsSortings.ElementAtOrDefault(sel.Position);

                if (newSort != null)
                    _viewModel.SelectedAvailableCommentsSorting = newSort;
            };
            FillSortCommentSpinner();

            view.FindViewById<TextView>(Resource.Id.settings_sortGroupsHeader).Text = string.Format("{0}", Translations.Settings_SortEpisodesHeader);
            _sortEpisodesSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.settings_sortEpisodeSpinner);
            _sortEpisodesSpinner.ItemSelected += (s, sel) =>
            {
                var newSort = _viewModel.AvailableEpisodesSortings.ElementAtOrDefault(sel.Position);

                if (newSort != null)
                    _viewModel.SelectedAvailableEpisodesSorting = newSort;
            };
            FillSortEpisodesSpinner();

            view.FindViewById<TextView>(Resource.Id.settings_sortGroupsWithNoEpisodeToSeeHeader).Text = string.Format("{0}", Translations.Settings_SortHeaderWithNOEpToSee_Text) + " :";
            _sortGroupsWithNoEpisodeToSeeSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.settings_sortGroupsWithNoEpisodeToSeeSpinner);
            // Attached before FillSortForGroupsWithNoEpisodeToSeeSpinner fills the spinner; only
            // the spinner for groups with episodes to see is refilled when AvailableSorts changes.
            _sortGroupsWithNoEpisodeToSeeSpinner.ItemSelected += (s, sel) =>
            {
                var newSort = _viewModel.AvailableSorts.ElementAtOrDefault(sel.Position);

                if (newSort != null)
                    _viewModel.SelectedSortForGroupsWithNoEpisodeToSee = newSort;
            };
            FillSortForGroupsWithNoEpisodeToSeeSpinner();

            view.FindViewById<TextView>(Resource.Id.settings_Display_AppLanguage_Label).Text = string.Format("{0}", Translations.Settings_Display_AppLanguage_Text) + " :";
            _translationSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.settings_translationSpinner);
            _translationSpinner.ItemSelected += (s, sel) =>
            {
                var selectedTranslation = _viewModel.AvailableAppLanguages.ElementAtOrDefault(sel.Position);

                // The Value comparison stops a report of the language already in use, such as the
                // one that can follow SetSelection in the Fill helper, from starting an update.
                // UpdateSelectedAppLanguageAsync is called without await, so the handler returns
                // before the update completes.
                if (selectedTranslation != null && selectedTranslation.Value != _viewModel.SelectedAppLanguage.Value)
                    _viewModel.UpdateSelectedAppLanguageAsync(selectedTranslation);
            };
            FillTranslationsSpinner();

            view.FindViewById<TextView>(Resource.Id.settings_Display_AppData_Label).Text = string.Format("{0}", Translations.Settings_Display_AppDataLanguage_Text) + " :";
            _translationDataSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.settings_translationDataSpinner);
            _translationDataSpinner.ItemSelected += (s, sel) =>
            {
                var selectedTranslation = _viewModel.AvailableAppDataLanguages.ElementAtOrDefault(sel.Position);

                // Same guard as the app-language spinner, but against SelectedAppDataLanguage, so
                // the interface language and the data language are chosen separately even though
                // both lists hold AvailableAppLanguage items.
                if (selectedTranslation != null && selectedTranslation.Value != _viewModel.SelectedAppDataLanguage.Value)
                    _viewModel.UpdateSelectedAppDataLanguageAsync(selectedTranslation);
            };
            FillTranslationsDataSpinner();

            view.FindViewById<TextView>(Resource.Id.settings_Display_DateFormatLabel_Label).Text = string.Format("{0}", Translations.Settings_Display_DateFormatLabel_Text) + " :";
            _dateFormatSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.settings_dateFormatSpinner);
            _dateFormatSpinner.ItemSelected += (s, sel) =>
            {
                var selectedFormatting = _viewModel.AvailableDateFormattings.ElementAtOrDefault(sel.Position);

                // Assigns only when the picked Value differs, so re-selecting the current format
                // writes nothing to the view model.
                if (selectedFormatting != null && selectedFormatting.Value != _viewModel.SelectedDateFormatting.Value)
                    _viewModel.SelectedDateFormatting = selectedFormatting;
            };
            FillDateFormatSpinner();

            view.FindViewById<TextView>(Resource.Id.settings_Display_StartupPage_Header).Text = string.Format("{0}", Translations.Settings_Display_StartupPage_Text) + " :";
            _startupPageSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.settings_startupPage_Spinner);
            _startupPageSpinner.ItemSelected += (s, sel) =>
            {
                var selectedFormatting = _viewModel.AvailableStartupPages.ElementAtOrDefault(sel.Position);

                // Compared by Value rather than by reference, so an entry equal in Value to the
                // current choice counts as unchanged even if it is a different object.
                if (selectedFormatting != null && selectedFormatting.Value != _viewModel.SelectedStartupPage.Value)
                    _viewModel.SelectedStartupPage = selectedFormatting;
            };
            FillStartupPagesSpinner();

            view.FindViewById<TextView>(Resource.Id.settings_movieStartupPage_Label).Text = string.Format("{0}", Translations.Settings_Display_MovieStartupPage_Text) + " :";
            _movieStartupPageSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.settings_movieStartupPage_Spinner);
            _movieStartupPageSpinner.ItemSelected += (s, sel) =>
            {
                var selectedFormatting = _viewModel.AvailableMovieStartupPages.ElementAtOrDefault(sel.Position);

                if (selectedFormatting != null && selectedFormatting.Value != _viewModel.SelectedMovieStartupPage.Value)
                    _viewModel.SelectedMovieStartupPage = selectedFormatting;
            };
            FillMovieStartupPagesSpinner();

            view.FindViewById<TextView>(Resource.Id.settings_displayMode_GridMode_itemsByRowHeader).Text = string.Format("{0}", Translations.Settings_Display_ItemsByRowHeader_Text) + " :";
            _homeGridModeItemsByRowSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.settings_displayMode_GridMode_itemsByRowSpinner);
            _homeGridModeItemsByRowSpinner.ItemSelected += (s, sel) =>
            {
                // Example: with entries whose Values are 2, 3 and 4 and a current Value of 3,
                // picking position 2 yields the entry with Value 4; it differs from 3 and is
                // assigned, while picking position 1 does nothing.
                var selectedFormatting = _viewModel.AvailableGridModeItemsByRow.ElementAtOrDefault(sel.Position);

                if (selectedFormatting != null && selectedFormatting.Value != _viewModel.SelectedGridModeItemsByRow.Value)
                    _viewModel.SelectedGridModeItemsByRow = selectedFormatting;
            };
            FillGridModeItemsByRowSpinner();

            view.FindViewById<TextView>(Resource.Id.settings_ShowDetailsStartupPageHeader).Text = string.Format("{0}", Translations.Settings_Display_ShowDetailsStartupPage_Text) + " :";
            _showDetailsPageStartupPageSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.settings_ShowDetailsStartupPageSpinner);
            _showDetailsPageStartupPageSpinner.ItemSelected += (s, sel) =>
            {
                var selectedFormatting = _viewModel.AvailableShowDetailsStartupPages.ElementAtOrDefault(sel.Position);

                // Unchanged startup pages are skipped here too, so SelectedShowDetailsStartupPage
                // is set only when the user picks a different Value.
                if (selectedFormatting != null && selectedFormatting.Value != _viewModel.SelectedShowDetailsStartupPage.Value)
                    _viewModel.SelectedShowDetailsStartupPage = selectedFormatting;
            };
            FillShowDetailsStartupPagesSpinner();

            // The switches below bind to LocalSettingsService.Instance directly, not to the view
            // model. Each one is set from the stored flag before its CheckedChange handler is
            // attached, so this initial assignment sends no analytics action and writes nothing
            // back.
            var displayCalendarSwitch = view.FindViewById<SwitchCompat>(Resource.Id.settings_displayCalendar);
            displayCalendarSwitch.Text = Translations.Settings_DisplayCalendarHeader_Text;
            // Applies the regular typeface to the switch label; the same call is repeated for
            // every switch on this screen.
            RegularTypeFacedTextView.SetTypeface(displayCalendarSwitch, false);
            displayCalendarSwitch.Checked = LocalSettingsService.Instance.IsCalendarDisplayed;
            displayCalendarSwitch.CheckedChange += (_, b) =>
            {
                // Each toggle sends the "settings" category with an action name before the flag is
                // written, so the action is sent even if the assignment below throws.
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "IsCalendarDisplayed");
                LocalSettingsService.Instance.IsCalendarDisplayed = b.IsChecked;
            };

            // Its text is not set here, so the label comes from the layout, unlike the other
            // switches.
            var displayPopularShowsSwitch = view.FindViewById<SwitchCompat>(Resource.Id.settings_popularShows);
            RegularTypeFacedTextView.SetTypeface(displayPopularShowsSwitch, false);
            displayPopularShowsSwitch.Checked = LocalSettingsService.Instance.IsPopularShowsDisplayed;
            displayPopularShowsSwitch.CheckedChange += (_, b) =>
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "IsPopularShowsDisplayed");
                LocalSettingsService.Instance.IsPopularShowsDisplayed = b.IsChecked;
            };

            var displayHistorySwitch = view.FindViewById<SwitchCompat>(Resource.Id.settings_history);
            displayHistorySwitch.Text = Translations.Settings_DisplayUserHistoryHeader_Text;
            RegularTypeFacedTextView.SetTypeface(displayHistorySwitch, false);
            displayHistorySwitch.Checked = LocalSettingsService.Instance.IsUserHistoryDisplayed;
            displayHistorySwitch.CheckedChange += (_, b) =>
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "IsUserHistoryDisplayed");
                LocalSettingsService.Instance.IsUserHistoryDisplayed = b.IsChecked;
            };

            var displayMoviesOnHomeScreen = view.FindViewById<SwitchCompat>(Resource.Id.settings_moviesOnHomeScreen);
            displayMoviesOnHomeScreen.Text = Translations.Settings_DisplayMovieOnHomeScreenHeader_Text;
            RegularTypeFacedTextView.SetTypeface(displayMoviesOnHomeScreen, false);
            displayMoviesOnHomeScreen.Checked = LocalSettingsService.Instance.IsMoviesDisplayedOnHomeScreen;
            displayMoviesOnHomeScreen.CheckedChange += (_, b) =>
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "IsMoviesDisplayedOnHomeScreen");
                LocalSettingsService.Instance.IsMoviesDisplayedOnHomeScreen = b.IsChecked;
            };

            var putAllShowsWithEpToSeeInOneGroup = view.FindViewById<SwitchCompat>(Resource.Id.putAllShowsWithEpToSeeInOneGroup);
            putAllShowsWithEpToSeeInOneGroup.Text = Translations.Settings_Data_PutAllShowWithEpToSeeInSameGroup_Text;
            RegularTypeFacedTextView.SetTypeface(putAllShowsWithEpToSeeInOneGroup, false);
            putAllShowsWithEpToSeeInOneGroup.Checked = LocalSettingsService.Instance.Display_PutAllShowWithEpToSeeInSameGroup;
            putAllShowsWithEpToSeeInOneGroup.CheckedChange += (_, b) =>
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Display_PutAllShowWithEpToSeeInSameGroup");
                LocalSettingsService.Instance.Display_PutAllShowWithEpToSeeInSameGroup = b.IsChecked;
            };

            var displayHideEndedAndSeenShows = view.FindViewById<SwitchCompat>(Resource.Id.display_hideEndedAndSeenShows);
            displayHideEndedAndSeenShows.Text = Translations.Settings_Display_HideEndedAndSeenShowsFromHome_Text;
            RegularTypeFacedTextView.SetTypeface(displayHideEndedAndSeenShows, false);
            displayHideEndedAndSeenShows.Checked = LocalSettingsService.Instance.Display_HideEndedAndSeenShowsFromHome;
            displayHideEndedAndSeenShows.CheckedChange += (_, b) =>
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Display_HideEndedAndSeenShowsFromHome");
                LocalSettingsService.Instance.Display_HideEndedAndSeenShowsFromHome = b.IsChecked;
            };

            var display_HideSeenEpFromPastEpisodesTab = view.FindViewById<SwitchCompat>(Resource.Id.display_HideSeenEpFromPastEpisodesTab);
            display_HideSeenEpFromPastEpisodesTab.Text = Translations.Settings_Display_HideSeenEpFromPastEpisodesTab_Text;
            RegularTypeFacedTextView.SetTypeface(display_HideSeenEpFromPastEpisodesTab, false);
            display_HideSeenEpFromPastEpisodesTab.Checked = LocalSettingsService.Instance.Display_HideSeenEpFromPastEpisodesTab;
            display_HideSeenEpFromPastEpisodesTab.CheckedChange += (_, b) =>
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Display_HideSeenEpFromPastEpisodesTab");
                LocalSettingsService.Instance.Display_HideSeenEpFromPastEpisodesTab = b.IsChecked;
            };

            var displayLocalDateTimeSwitch = view.FindViewById<SwitchCompat>(Resource.Id.local_date_switch);
            RegularTypeFacedTextView.SetTypeface(displayLocalDateTimeSwitch, false);
            displayLocalDateTimeSwitch.Text = Translations.Settings_Display_24HourDates_Text;
            displayLocalDateTimeSwitch.Checked = LocalSettingsService.Instance.Display_User24HourFormat;
            displayLocalDateTimeSwitch.CheckedChange += (_, b) =>
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Display_User24HourFormat");
                LocalSettingsService.Instance.Display_User24HourFormat = b.IsChecked;
            };

            var putAllShowsToStartInASeparateGroup = view.FindViewById<SwitchCompat>(Resource.Id.putAllShowsToStartInASeparateGroup);
            RegularTypeFacedTextView.SetTypeface(putAllShowsToStartInASeparateGroup, false);
            putAllShowsToStartInASeparateGroup.Text = Translations.Settings_Data_PutShowToStartInASeparateGroup_Text;
            putAllShowsToStartInASeparateGroup.Checked = LocalSettingsService.Instance.Display_PutShowToStartInASeparateGroup;
            putAllShowsToStartInASeparateGroup.CheckedChange += (_, b) =>
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Display_PutShowToStartInASeparateGroup");
                LocalSettingsService.Instance.Display_PutShowToStartInASeparateGroup = b.IsChecked;
            };

            var userUsesSpecialsEpisodesInEpisodeLeftCountSwitch = view.FindViewById<SwitchCompat>(Resource.Id.userUsesSpecialsEpisodesInEpisodeLeftCountSwitch);
            RegularTypeFacedTextView.SetTypeface(userUsesSpecialsEpisodesInEpisodeLeftCountSwitch, false);
            userUsesSpecialsEpisodesInEpisodeLeftCountSwitch.Text = Translations.Settings_Data_UsesSpecialsEpisodesInEpisodeLeftCount_Text;
            userUsesSpecialsEpisodesInEpisodeLeftCountSwitch.Checked = LocalSettingsService.Instance.Data_UsesSpecialsEpisodesInEpisodeLeftCount;
            userUsesSpecialsEpisodesInEpisodeLeftCountSwitch.CheckedChange += (_, b) =>
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Data_UsesSpecialsEpisodesInEpisodeLeftCount");
                LocalSettingsService.Instance.Data_UsesSpecialsEpisodesInEpisodeLeftCount = b.IsChecked;
            };

            // This switch also controls whether userUsesSpecialsEpisodesInEpisodeLeftCountSwitch
            // is shown, so it must be handled after that switch has been looked up above.
            var ignoreAndHideSpecialEpisodesSwitch = view.FindViewById<SwitchCompat>(Resource.Id.settings_Display_HideAndIgnoreSpecialEpisodes);
            RegularTypeFacedTextView.SetTypeface(ignoreAndHideSpecialEpisodesSwitch, false);
            ignoreAndHideSpecialEpisodesSwitch.Text = Translations.Settings_Data_HideAndIgnoreSpecialEpisodes_Text;
            ignoreAndHideSpecialEpisodesSwitch.Checked = LocalSettingsService.Instance.Display_HideAndIgnoreSpecialEpisodes;
            ignoreAndHideSpecialEpisodesSwitch.CheckedChange += (_, b) =>
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Data_HideAndIgnoreSpecialEpisodes");
                LocalSettingsService.Instance.Display_HideAndIgnoreSpecialEpisodes = b.IsChecked;
                // When special episodes are hidden and ignored, the option to count them in
                // episodes left is removed from the layout with Gone; the stored value of that
                // option is kept as it is.
                userUsesSpecialsEpisodesInEpisodeLeftCountSwitch.Visibility = b.IsChecked ? ViewStates.Gone : ViewStates.Visible;
            };
            // Sets the same visibility rule once at creation, because the handler above only runs
            // on later toggles.
            userUsesSpecialsEpisodesInEpisodeLeftCountSwitch.Visibility = LocalSettingsService.Instance.Display_HideAndIgnoreSpecialEpisodes ? ViewStates.Gone : ViewStates.Visible;

            var ignoreAndHideHiddenItemsSwitch = view.FindViewById<SwitchCompat>(Resource.Id.settings_hideAndIgnoreHiddenEpisodes);
            RegularTypeFacedTextView.SetTypeface(ignoreAndHideHiddenItemsSwitch, false);
            ignoreAndHideHiddenItemsSwitch.Text = Translations.Settings_Data_HideHiddenItems_Text;
            ignoreAndHideHiddenItemsSwitch.Checked = LocalSettingsService.Instance.Display_HideHiddenItems;
            ignoreAndHideHiddenItemsSwitch.CheckedChange += (_, b) =>
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Display_HideHiddenItems");
                LocalSettingsService.Instance.Display_HideHiddenItems = b.IsChecked;
            };

            var allowHomeGroupCollapsingSwitch = view.FindViewById<SwitchCompat>(Resource.Id.settings_homeShowOrMovieGroupCollapsingMode_Switch);
            RegularTypeFacedTextView.SetTypeface(allowHomeGroupCollapsingSwitch, false);
            allowHomeGroupCollapsingSwitch.Text = Translations.Settings_Data_EnableHomeGroupCollapsing_Text;
            allowHomeGroupCollapsingSwitch.Checked = LocalSettingsService.Instance.Settings_Display_AllowHomeGroupCollapsing;
            allowHomeGroupCollapsingSwitch.CheckedChange += (_, b) =>
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Display_AllowHomeGroupCollapsing");
                LocalSettingsService.Instance.Settings_Display_AllowHomeGroupCollapsing = b.IsChecked;
            };

            var openMovieWorldSwitch = view.FindViewById<SwitchCompat>(Resource.Id.settings_openMovieWorld_Switch);
            RegularTypeFacedTextView.SetTypeface(openMovieWorldSwitch, false);
            openMovieWorldSwitch.Text = Translations.Settings_OpenMovieWorldInsteadOfTVShow;
            openMovieWorldSwitch.Checked = LocalSettingsService.Instance.Display_OpenMovieWorldOnStartup;
            openMovieWorldSwitch.CheckedChange += (_, b) =>
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Settings_Display_OpenMovieWorldOnStartup");
                LocalSettingsService.Instance.Display_OpenMovieWorldOnStartup = b.IsChecked;
            };

            var displayIsRecommendedOnMainListSwitch = view.FindViewById<SwitchCompat>(Resource.Id.settings_Display_DisplayIsRecommendedOnMainList_Switch);
            RegularTypeFacedTextView.SetTypeface(displayIsRecommendedOnMainListSwitch, false);
            displayIsRecommendedOnMainListSwitch.Text = Translations.Settings_DisplayIsRecommendedOnMainList;
            displayIsRecommendedOnMainListSwitch.Checked = LocalSettingsService.Instance.Display_DisplayIsRecommendedStatusOnHomeItems;
            displayIsRecommendedOnMainListSwitch.CheckedChange += (_, b) =>
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Display_DisplayIsRecommendedStatusOnHomeItems");
                LocalSettingsService.Instance.Display_DisplayIsRecommendedStatusOnHomeItems = b.IsChecked;
            };

            var displayShowChannelOnMainListSwitch = view.FindViewById<SwitchCompat>(Resource.Id.settings_Display_DisplayChannelOnMainList_Switch);
            RegularTypeFacedTextView.SetTypeface(displayShowChannelOnMainListSwitch, false);
            displayShowChannelOnMainListSwitch.Text = Translations.Settings_DisplayShowChannelOnHomePage;
            displayShowChannelOnMainListSwitch.Checked = LocalSettingsService.Instance.DisplayChannelOnHomeItems;
            displayShowChannelOnMainListSwitch.CheckedChange += (_, b) =>
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Settings_DisplayShowChannelOnHomePage");
                LocalSettingsService.Instance.DisplayChannelOnHomeItems = b.IsChecked;
            };

            var displayShowProgressOnMainListSwitch= view.FindViewById<SwitchCompat>(Resource.Id.settings_Display_DisplayProgressOnMainList_Switch);
            RegularTypeFacedTextView.SetTypeface(displayShowProgressOnMainListSwitch, false);
            displayShowProgressOnMainListSwitch.Text = Translations.Settings_DisplayProgressOnMainList;
            displayShowProgressOnMainListSwitch.Checked = LocalSettingsService.Instance.Display_DisplayProgressOnHomeItems;
            displayShowProgressOnMainListSwitch.CheckedChange += (_, b) =>
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Display_DisplayProgressOnHomeItems");
                LocalSettingsService.Instance.Display_DisplayProgressOnHomeItems = b.IsChecked;
            };

            var displayShowUserRatingOnMainListSwitch= view.FindViewById<SwitchCompat>(Resource.Id.settings_Display_DisplayUserRatingOnMainList_Switch);
            RegularTypeFacedTextView.SetTypeface(displayShowUserRatingOnMainListSwitch, false);
            displayShowUserRatingOnMainListSwitch.Text = Translations.Settings_DisplayUserRatingOnMainList;
            displayShowUserRatingOnMainListSwitch.Checked = LocalSettingsService.Instance.Display_DisplayRatingsOnHomeItems;
            displayShowUserRatingOnMainListSwitch.CheckedChange += (_, b) =>
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Display_DisplayRatingsOnHomeItems");
                LocalSettingsService.Instance.Display_DisplayRatingsOnHomeItems = b.IsChecked;
            };

            // Controls whether the season collapsing mode header and spinner are shown; both were
            // looked up earlier in this method.
            var settings_Display_EnableSeasonToSeeCollapsingModeSwitch = view.FindViewById<SwitchCompat>(Resource.Id.settings_Display_EnableSeasonToSeeCollapsingMode);
            RegularTypeFacedTextView.SetTypeface(settings_Display_EnableSeasonToSeeCollapsingModeSwitch, false);
            settings_Display_EnableSeasonToSeeCollapsingModeSwitch.Text = Translations.Settings_Data_EnableSeasonsGroupCollapsing_Text;
            settings_Display_EnableSeasonToSeeCollapsingModeSwitch.Checked = LocalSettingsService.Instance.Settings_Display_AllowSeasonsGroupCollapsing;
            settings_Display_EnableSeasonToSeeCollapsingModeSwitch.CheckedChange += (_, b) =>
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "Settings_Display_AllowSeasonsGroupCollapsing");
                LocalSettingsService.Instance.Settings_Display_AllowSeasonsGroupCollapsing = b.IsChecked;
                // The chained assignment gives the header and the spinner the same visibility:
                // Visible when collapsing is allowed, Gone otherwise.
                settings_Display_SeasonCollapsingModeHeader.Visibility = _seasonCollapsingModeSpinner.Visibility = b.IsChecked ? ViewStates.Visible : ViewStates.Gone;
            };
            // Applies the stored flag at creation, mirroring the handler, so the header and
            // spinner start hidden when season collapsing is off.
            settings_Display_SeasonCollapsingModeHeader.Visibility = _seasonCollapsingModeSpinner.Visibility = LocalSettingsService.Instance.Settings_Display_AllowSeasonsGroupCollapsing ? ViewStates.Visible : ViewStates.Gone;

            // Unlike the other headers, this translation is uppercased directly, without
            // string.Format.
            view.FindViewById<TextView>(Resource.Id.settings_epNumberFormattingText).Text = Translations.Settings_EpisodeFormatLabel.ToUpperInvariant();
            _episodeNumberFormatSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.settings_epFormattingSpinner);
            _episodeNumberFormatSpinner.ItemSelected += (s, sel) =>
            {
                var selectedFormatting = _viewModel.AvailableEpisodeNumberFormattings.ElementAtOrDefault(sel.Position);

                // Like the app-language spinner, this calls an async method without await and only
                // when the picked Value differs from the current one.
                if (selectedFormatting != null && selectedFormatting.Value != _viewModel.SelectedEpisodeNumberFormatting.Value)
                    _viewModel.SetSelectedEpisodeNumberFormattingAsync(selectedFormatting);
            };
            FillEpisodeNumberFormatSpinner();

            #endregion Setup

            // The returned view is the one every field and handler above refers to.
            return view;
        }

        #region Events/Actions

        /// <summary>
        /// Runs for every property change on the shared view model and ignores all of them except
        /// AvailableSorts.
        /// </summary>
        void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only the group-with-episodes sort spinner is rebuilt. Its adapter is replaced and
            // its selection is found again from SelectedSort, so a replaced AvailableSorts list is
            // shown there.
            if (e.PropertyName == nameof(SettingsViewModel.AvailableSorts))
                FillSortSpinner();
        }

        #endregion Events/Actions

        #region Helpers

        /// <summary>
        /// Every Fill helper follows the same steps: an adapter over the view-model list with Label
        /// as the display text, the shared drop-down layout, assignment to the spinner, and then a
        /// selection found by matching Value against the current choice.
        /// </summary>
        void FillStartupPagesSpinner()
        {
            // The spinner itself is passed to the adapter along with the list and the label
            // selector.
            var adapter = new SettingsSpinnerArrayAdapter<AvailableStartupPage>(this.Context,
                this._viewModel.AvailableStartupPages,
                i => i.Label,
                this._startupPageSpinner);
            // All spinners on this screen use the same settings_spinnerItem layout for their
            // drop-down rows.
            adapter.SetDropDownViewResource(Resource.Layout.settings_spinnerItem);
            _startupPageSpinner.Adapter = adapter;

            // FindIndex compares Value, not object identity, so the current choice only has to
            // carry the same Value as a list entry; if none matches, FindIndex gives -1 and that
            // -1 is passed to SetSelection as it is.
            int index = _viewModel.AvailableStartupPages.FindIndex(a => a.Value == _viewModel.SelectedStartupPage.Value);
            // Setting the selection after the adapter is assigned is required, because the
            // position refers to the adapter's items.
            _startupPageSpinner.SetSelection(index);
        }

        /// <summary>
        /// Example: with entries whose Values are 2, 3 and 4 and a selected Value of 4, FindIndex
        /// returns 2 and the spinner shows the third label.
        /// </summary>
        void FillGridModeItemsByRowSpinner()
        {
            var adapter = new SettingsSpinnerArrayAdapter<AvailableValue<int>>(this.Context,
                this._viewModel.AvailableGridModeItemsByRow,
                i => i.Label,
                this._homeGridModeItemsByRowSpinner);
            adapter.SetDropDownViewResource(Resource.Layout.settings_spinnerItem);
            _homeGridModeItemsByRowSpinner.Adapter = adapter;

            int index = _viewModel.AvailableGridModeItemsByRow.FindIndex(a => a.Value == _viewModel.SelectedGridModeItemsByRow.Value);
            _homeGridModeItemsByRowSpinner.SetSelection(index);
        }

        void FillMovieStartupPagesSpinner()
        {
            var adapter = new SettingsSpinnerArrayAdapter<AvailableMovieStartupPage>(this.Context,
                this._viewModel.AvailableMovieStartupPages,
                i => i.Label,
                this._movieStartupPageSpinner);
            adapter.SetDropDownViewResource(Resource.Layout.settings_spinnerItem);
            _movieStartupPageSpinner.Adapter = adapter;

            int index = _viewModel.AvailableMovieStartupPages.FindIndex(a => a.Value == _viewModel.SelectedMovieStartupPage.Value);
            _movieStartupPageSpinner.SetSelection(index);
        }

        void FillShowDetailsStartupPagesSpinner()
        {
            // Reads the list once into a local, so the adapter and the index search below use the
            // same list instance even if the property would return a new one on a second read.
            var pages = this._viewModel.AvailableShowDetailsStartupPages;
            var adapter = new SettingsSpinnerArrayAdapter<AvailableShowDetailsStartupPage>(this.Context,
                pages,
                i => i.Label,
                this._showDetailsPageStartupPageSpinner);
            adapter.SetDropDownViewResource(Resource.Layout.settings_spinnerItem);
            _showDetailsPageStartupPageSpinner.Adapter = adapter;

            int index = pages.FindIndex(a => a.Value == _viewModel.SelectedShowDetailsStartupPage.Value);
            _showDetailsPageStartupPageSpinner.SetSelection(index);
        }

        void FillEpisodeNumberFormatSpinner()
        {
            var adapter = new SettingsSpinnerArrayAdapter<AvailableEpisodeNumberFormatting>(this.Context,
                this._viewModel.AvailableEpisodeNumberFormattings,
                i => i.Label,
                this._episodeNumberFormatSpinner);
            adapter.SetDropDownViewResource(Resource.Layout.settings_spinnerItem);
            _episodeNumberFormatSpinner.Adapter = adapter;

            int index = _viewModel.AvailableEpisodeNumberFormattings.FindIndex(a => a.Value == _viewModel.SelectedEpisodeNumberFormatting.Value);
            _episodeNumberFormatSpinner.SetSelection(index);
        }

        void FillDateFormatSpinner()
        {
            var adapter = new SettingsSpinnerArrayAdapter<AvailableDateFormatting>(this.Context,
                this._viewModel.AvailableDateFormattings,
                i => i.Label,
                this._dateFormatSpinner);
            adapter.SetDropDownViewResource(Resource.Layout.settings_spinnerItem);
            _dateFormatSpinner.Adapter = adapter;

            int index = _viewModel.AvailableDateFormattings.FindIndex(a => a.Value == _viewModel.SelectedDateFormatting.Value);
            _dateFormatSpinner.SetSelection(index);
        }

        /// <summary>
        /// Fills the app sections position spinner; its handler writes
        /// SelectedHomeNavigationSystem, the value this helper matches by Value.
        /// </summary>
        void FillAppSectionPositionSpinner()
        {
            var adapter = new SettingsSpinnerArrayAdapter<AvailableHomeNavigationSystem>(this.Context,
                this._viewModel.AvailableHomeNavigationSystems,
                i => i.Label,
                this._appSectionPositionSpinner);
            adapter.SetDropDownViewResource(Resource.Layout.settings_spinnerItem);
            _appSectionPositionSpinner.Adapter = adapter;

            int index = _viewModel.AvailableHomeNavigationSystems.FindIndex(a => a.Value == _viewModel.SelectedHomeNavigationSystem.Value);
            _appSectionPositionSpinner.SetSelection(index);
        }

        void FillSortEpisodesSpinner()
        {
            var adapter = new SettingsSpinnerArrayAdapter<AvailableValue<MIROVIA.Core.ViewModels.ShowDetails.EpisodesSortOption>>(this.Context,
                this._viewModel.AvailableEpisodesSortings,
                i => i.Label,
                this._sortEpisodesSpinner);
            adapter.SetDropDownViewResource(Resource.Layout.settings_spinnerItem);
            _sortEpisodesSpinner.Adapter = adapter;

            int index = _viewModel.AvailableEpisodesSortings.FindIndex(a => a.Value == _viewModel.SelectedAvailableEpisodesSorting.Value);
            _sortEpisodesSpinner.SetSelection(index);
        }

        void FillSortCommentSpinner()
        {
            var adapter = new SettingsSpinnerArrayAdapter<AvailableCommentsSorting>(this.Context,
                this._viewModel.AvailableCommentsSortings,
                i => i.Label,
                this._sortCommentsSpinner);
            adapter.SetDropDownViewResource(Resource.Layout.settings_spinnerItem);
            _sortCommentsSpinner.Adapter = adapter;

            int index = _viewModel.AvailableCommentsSortings.FindIndex(a => a.Value == _viewModel.SelectedAvailableCommentsSorting.Value);
            _sortCommentsSpinner.SetSelection(index);
        }

        /// <summary>
        /// Besides OnCreateView, this is also called from OnViewModelPropertyChanged, so it runs
        /// again whenever AvailableSorts changes and builds a fresh adapter each time.
        /// </summary>
        void FillSortSpinner()
        {
            var adapter = new SettingsSpinnerArrayAdapter<AvailableSort>(this.Context,
                    this._viewModel.AvailableSorts,
                    i => i.Label,
                    this._sortGroupsWithEpisodeToSeeSpinner);
            adapter.SetDropDownViewResource(Resource.Layout.settings_spinnerItem);
            _sortGroupsWithEpisodeToSeeSpinner.Adapter = adapter;

            // The selection comes from SelectedSort; the other spinner over the same list uses
            // SelectedSortForGroupsWithNoEpisodeToSee instead.
            int index = _viewModel.AvailableSorts.FindIndex(a => a.Value == _viewModel.SelectedSort.Value);
            _sortGroupsWithEpisodeToSeeSpinner.SetSelection(index);
        }

        void FillSeasonCollapsingModeSpinner()
        {
            var adapter = new SettingsSpinnerArrayAdapter<AvailableSeasonCollapsingMode>(this.Context,
                    this._viewModel.AvailableSeasonCollapsingModes,
                    i => i.Label,
                    this._seasonCollapsingModeSpinner);
            adapter.SetDropDownViewResource(Resource.Layout.settings_spinnerItem);
            _seasonCollapsingModeSpinner.Adapter = adapter;

            int index = _viewModel.AvailableSeasonCollapsingModes.FindIndex(a => a.Value == _viewModel.SelectedSeasonCollapsingMode.Value);
            _seasonCollapsingModeSpinner.SetSelection(index);
        }

        /// <summary>
        /// Shares the AvailableSorts list with FillSortSpinner but is not called from
        /// OnViewModelPropertyChanged.
        /// </summary>
        void FillSortForGroupsWithNoEpisodeToSeeSpinner()
        {
            var adapter = new SettingsSpinnerArrayAdapter<AvailableSort>(this.Context,
                    this._viewModel.AvailableSorts,
                    i => i.Label,
                    this._sortGroupsWithNoEpisodeToSeeSpinner);
            adapter.SetDropDownViewResource(Resource.Layout.settings_spinnerItem);
            _sortGroupsWithNoEpisodeToSeeSpinner.Adapter = adapter;

            // Matches SelectedSortForGroupsWithNoEpisodeToSee by Value; declared with var where
            // the other helpers use int, with the same result.
            var index = _viewModel.AvailableSorts.FindIndex(a => a.Value == _viewModel.SelectedSortForGroupsWithNoEpisodeToSee.Value);
            _sortGroupsWithNoEpisodeToSeeSpinner.SetSelection(index);
        }

        /// <summary>
        /// The two language helpers differ from the others because they find the selection with
        /// IndexOf instead of matching Value.
        /// </summary>
        void FillTranslationsSpinner()
        {
            var translationAdapter = new SettingsSpinnerArrayAdapter<AvailableAppLanguage>(this.Context,
                this._viewModel.AvailableAppLanguages,
                i => i.Label,
                this._translationSpinner);
            translationAdapter.SetDropDownViewResource(Resource.Layout.settings_spinnerItem);
            _translationSpinner.Adapter = translationAdapter;

            // IndexOf uses the element type's default equality rather than comparing Value, so
            // SelectedAppLanguage has to be equal to a list entry under that comparison; otherwise
            // IndexOf returns -1.
            _translationSpinner.SetSelection(_viewModel.AvailableAppLanguages.IndexOf(_viewModel.SelectedAppLanguage));
        }

        void FillTranslationsDataSpinner()
        {
            var translationAdapter = new SettingsSpinnerArrayAdapter<AvailableAppLanguage>(this.Context,
                this._viewModel.AvailableAppDataLanguages,
                i => i.Label,
                this._translationDataSpinner);
            translationAdapter.SetDropDownViewResource(Resource.Layout.settings_spinnerItem);
            _translationDataSpinner.Adapter = translationAdapter;

            // Same IndexOf lookup as the app-language spinner, against the data-language list and
            // SelectedAppDataLanguage.
            _translationDataSpinner.SetSelection(_viewModel.AvailableAppDataLanguages.IndexOf(_viewModel.SelectedAppDataLanguage));
        }

        #endregion Helpers

        #region Overrides

        /// <summary>
        /// Ends the subscription made in OnCreateView, so the view model stops calling into this
        /// fragment once it is destroyed.
        /// </summary>
        public override void OnDestroy()
        {
            // _viewModel stays null if OnCreateView never ran, so this guard avoids a
            // NullReferenceException when the fragment is destroyed before its view was built.
            if(_viewModel != null)
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            
            // Called after unsubscribing, so the fragment's own teardown runs with no view-model
            // handler still attached.
            base.OnDestroy();
        }

        #endregion
    }
}
