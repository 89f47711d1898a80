/*
 * Backs the settings screen. For each user preference it builds a list of labelled choices, picks
 * the entry that matches the value stored in LocalSettingsService, and exposes both as bindable
 * properties. The constructor runs every Build method once. Most of them assign the backing field
 * directly, while some go through the public setter, where guards such as an empty previous
 * selection, a once flag or a missing baseline colour or theme keep the initial load from counting
 * as a user change. A later pick is stored and, depending on the setting, refreshes shows, stats,
 * notifications and tiles or background sync, shows a restart reminder and sends an analytics
 * action. Language changes run through two async methods, and leaving the page compares colour and
 * theme with their first values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.Helpers;
using MIROVIA.Core.Infra;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.DataAccess.InfoOnHomeLocal;
using MIROVIA.Domain;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.Infra;
using MIROVIA.MVVM.NavigationFramework;
using MIROVIA.Views.Settings;

namespace MIROVIA.Core.ViewModels.Settings
{

	/// <summary>
	/// Each preference follows the same shape: an Available list of value and label entries, a
	/// Selected property that points into that list, and a setter that persists the new choice when
	/// SetProperty reports a change. Rebuilding a list creates new entry objects, so every Build
	/// method selects again from the list it has just built rather than keeping the old selection.
	/// </summary>
	public class SettingsViewModel : BaseViewModel
	{
		/// <summary>
		/// Public static palette of hex strings. BuildColorsOptions wraps each one in an
		/// AvailableColor, keeping this order, and the first entry is the fallback when the stored
		/// colour matches none of them. Matching is an exact string comparison, so changing the
		/// spelling or case of an entry here moves users who stored the old spelling onto the
		/// fallback.
		/// </summary>
		public static readonly List<string> Colors = new List<string> { "#32DF8A",
			"#333333",
			"#CCCCCC",
			"#FFFFFF",
			"#000000",

			"#F05543",
			"#F24405",
			"#F7630C",
			"#8C4F2B",

			"#FFD775",
			"#FFB900",
			"#27592B",
			"#10893E",

			"#00B294",
			"#02B9B4",
			"#0099BC",
			"#0063B1",

			"#0078D7",
			"#0468BF",
			"#3F6FFF",
			"#7F62BE",

			"#6C32A6",
			"#CEA9D9",
			"#B146C2",
			"#9A0089",

			"#E3008C",
			"#F279BC",
			"#8C1A55",
			"#C30052",

			"#EF4056",
			"#E81123",};

		/// <summary>
		/// Each list field below pairs with a selected-item field. Every Build method fills the
		/// selected item from the list it just built, so after construction the selection is an
		/// entry of its list, or null only when that list is empty.
		/// </summary>
		private List<AvailableSort> _availableSorts;
		private AvailableSort _selectedSort;
		private AvailableSort _selectedSortForGroupsWithNoEpisodeToSee;
        private List<AvailableValue<bool>> _availableNotificationStyles;
        private AvailableValue<bool> _selectedNotificationStyle;
		private List<AvailableSeasonCollapsingMode> _AvailableSeasonCollapsingModes;
		private AvailableValue<SeasonCollapsingMode> _selectedSeasonCollapsingMode;
		private List<AvailableNotificationDelay> _availableNotificationDelays;
		private AvailableNotificationDelay _selectedNotificationDelay;
		private List<AvailableHomeNavigationSystem> _AvailableHomeNavigationSystems;
		private AvailableHomeNavigationSystem _selectedHomeNavigationSystem;
		/// <summary>
		/// Stays false until the first non-null change of SelectedBackgroundSyncFrequency. While it
		/// is false, the setter only records the value, so the constructor's load does not persist
		/// the frequency or restart background sync.
		/// </summary>
		private bool _selectedBackgroundSyncFrequencySetsOnce;
		private AvailableBackgroundSyncFrequency _selectedBackgroundSyncFrequency;
		private AvailableFontSize _selectedFontSize;
		private List<AvailableBackgroundSyncFrequency> _availableAvailableBackgroundSyncFrequencies;
		private AvailableSyncTrigger _selectedSyncTrigger;
		private AvailableValue<string> _selectedWhereToWatch;
		private List<AvailableValue<string>> _availableWhereToWatchs;
		private AvailableTrackingTarget _selectedTrackingTarget;
		private List<AvailableTrackingTarget> _availableTrackingTargets;
		private AvailableSetAsSeenAction _selectedSetAsSeenAction;
		private List<AvailableSetAsSeenAction> _availableSetAsSeenActions;
		private AvailableMovieStartupPage _selectedMovieStartupPage;
		private List<AvailableMovieStartupPage> _availableMovieStartupPages;
		private AvailableShowDetailsStartupPage _selectedShowDetailsStartupPage;
		private List<AvailableShowDetailsStartupPage> _AvailableShowDetailsStartupPages;
		private AvailableStartupPage _selectedStartupPage;
		private List<AvailableStartupPage> _availableStartupPages;

		private List<AvailableSyncTrigger> _availableSyncTriggers;
		private AvailableAppLanguage _selectedAppLanguage;
		private List<AvailableAppLanguage> _availableAppLanguages;
		private AvailableAppLanguage _selectedAppDataLanguage;
		private List<AvailableAppLanguage> _availableAppDataLanguages;
		private AvailableDateFormatting _selectedDateFormatting;
		private List<AvailableDateFormatting> _availableDateFormattings;
		private AvailableEpisodeNumberFormatting _selectedEpisodeNumberFormatting;
		private List<AvailableEpisodeNumberFormatting> _availableEpisodeNumberFormatting;
		private AvailableCommentsSorting _SelectedCommentsSorting;
		private List<AvailableCommentsSorting> _availableCommentsSortings;
		private AvailableValue<int> _selectedGridModeItemsByRow;
		private List<AvailableValue<int>> _availableGridModeItemsByRow;
		private AvailableValue<Core.ViewModels.ShowDetails.EpisodesSortOption> _selectedEpisodeSorting;
		private List<AvailableValue<Core.ViewModels.ShowDetails.EpisodesSortOption>> _availableEpisodesSortings;

		private List<AvailableTheme> _availableThemes;
		private List<AvailableColor> _availableColors;
		/// <summary>
		/// First non-null colour passed to SelectedColor. It is never cleared afterwards, so it
		/// also decides, for every later change, that analytics are sent.
		/// </summary>
		private AvailableColor _colorAtStart;
		private AvailableColor _selectedColor;
		/// <summary>
		/// First non-null theme passed to SelectedTheme. It is used both as the analytics gate in
		/// the setter and as the baseline when leaving the page.
		/// </summary>
		private AvailableTheme _themeAtStart;
		private AvailableTheme _selectedTheme;
		/// <summary>
		/// Token source for the data-language update currently in progress. It is null until the
		/// first call to UpdateSelectedAppDataLanguageAsync, and each call cancels and disposes the
		/// previous source before creating a new one.
		/// </summary>
		private CancellationTokenSource _translationsCts;
		/// <summary>
		/// Both locks are static and therefore shared by every instance of this view model.
		/// UpdateSelectedAppDataLanguageAsync takes the data-language lock around its whole
		/// sequence of steps.
		/// </summary>
		private static readonly AsyncLock _UpdateSelectedAppDataLanguageAsyncLock = new AsyncLock();
		private static readonly AsyncLock _UpdateSelectedAppLanguageAsyncLock = new AsyncLock();

		/// <summary>
		/// Each Build method reads its setting once. The ones that assign through a setter (sync
		/// trigger, app and data languages, background sync frequency, colour, theme and
		/// where-to-watch) run while the previous selection is still null, and most of those
		/// setters use that to tell this load apart from a user change.
		/// </summary>
		public SettingsViewModel()
		{
			this.BuildSyncTriggerOptions();

			this.BuildLanguageOptions();
			this.BuildDataLanguageOptions();
			this.BuildBackgroundSyncFrequencyOptions();
			this.BuildAvailableDateFormatting();

			this.BuildColorsOptions();
			this.BuildThemesOptions();

			this.BuildAvailableNotificationDelays();

			this.BuildSortOptions();
			this.BuildAvailableFontSizesOptions();
			this.BuildAvailableTrackingTargets();
			this.BuildAvailableHomeNavigationSystems();
			this.BuildSetAsSeenBehavior();
			this.BuildAvailableStartupPage();
			this.BuildAvailableSeasonCollapsingModes();
			this.BuildAvailableMovieStartupPage();
			this.BuildAvailableShowDetailsStartupPages();
			this.BuildAvailableEpisodeNumberFormats();
			this.BuildAvailableCommentsSortings();
			this.BuildAvailableEpisodeSortings();
			this.BuildWhereToWatchOptions();
            this.BuildAvailableNotificationStyles();
            this.BuildAvailablesGridModeItemsByRow();
		}

		private void BuildAvailablesGridModeItemsByRow()
		{
			// Enumerable.Range(1, 12) yields the values 1 through 12. After the default entry is
			// inserted there are 13 entries, and for 1 to 12 the index equals the value: a stored
			// 4 selects index 4, while a stored 20 matches nothing and lands on the default.
			var values = Enumerable.Range(1, 12)
								   .Select(it => new AvailableValue<int>(it, it.ToString()))
								   .ToList();
			// Position 0 holds the "default" entry with value -1, followed by 1 to 12. An unknown
			// stored value falls back to this default.
			values.Insert(0, new AvailableValue<int>(-1, Translations.Settings_AvailableGridModeItemsByRow_Default));
			// Assigned through the property so the bound list raises a change, while the selection
			// below goes straight to the field.
			this.AvailableGridModeItemsByRow = values;

			// The backing field is assigned directly, so loading the stored value neither writes
			// it back nor sends analytics. The Build methods that use the field instead of the
			// setter follow the same rule.
			var nbItemsByRow = LocalSettingsService.Instance.GridModeItemsByRow;
			this._selectedGridModeItemsByRow = this.AvailableGridModeItemsByRow.FirstOrDefault(a => a.Value == nbItemsByRow) ?? this.AvailableGridModeItemsByRow.FirstOrDefault();
		}

		private void BuildAvailableSeasonCollapsingModes()
		{
			// Each translation is lower-cased with ToLower before Capitalize runs, so any capitals
			// inside the translated text are dropped and only what Capitalize restores remains.
			// The same treatment is used for the startup-page lists below.
			this.AvailableSeasonCollapsingModes = new List<AvailableSeasonCollapsingMode>
			{
				new AvailableSeasonCollapsingMode{ Value = SeasonCollapsingMode.IfFullySeenOrNotNextToSee, Label = Translations.AvailableSeasonCollapsingMode_IfFullySeenOrNotNextToSee.ToLower().Capitalize() },
				new AvailableSeasonCollapsingMode{ Value = SeasonCollapsingMode.IfFullySeen, Label = Translations.AvailableSeasonCollapsingMode_IfFullySeen.ToLower().Capitalize() },
				new AvailableSeasonCollapsingMode{ Value = SeasonCollapsingMode.Always, Label = Translations.AvailableSeasonCollapsingMode_Always.ToLower().Capitalize() },
				new AvailableSeasonCollapsingMode{ Value = SeasonCollapsingMode.Never, Label = Translations.AvailableSeasonCollapsingMode_Never.ToLower().Capitalize() } };
			var resolveSetting = LocalSettingsService.Instance.Display_SeasonCollapsingMode;
			// When the stored mode matches no entry, the first one, IfFullySeenOrNotNextToSee, is
			// selected.
			this._selectedSeasonCollapsingMode = this.AvailableSeasonCollapsingModes.FirstOrDefault(a => a.Value == resolveSetting) ?? this.AvailableSeasonCollapsingModes.FirstOrDefault();
		}

        private void BuildAvailableNotificationStyles()
        {
            // Two entries keyed by a bool: true for the enhanced style and false for the platform
            // one. A stored true or false always finds its entry, so the fallback after ?? only
            // matters if the list is changed.
            this.AvailableNotificationStyles = new List<AvailableValue<bool>>
            {
                new AvailableValue<bool>{ Value = true, Label = Translations.Notifications_Style_Enhanced },
                new AvailableValue<bool>{ Value = false, Label = Translations.Notifications_Style_Android }
            };
            var resolveSetting = LocalSettingsService.Instance.Notitifications_IsUsingCustomOnes;
            // The field is assigned directly, so loading the style neither restarts notification
            // management nor sends analytics.
            this._selectedNotificationStyle = this.AvailableNotificationStyles.FirstOrDefault(a => a.Value == resolveSetting) ?? this.AvailableNotificationStyles.FirstOrDefault();
        }

		private void BuildAvailableEpisodeSortings()
		{
			// Reverse aired date is listed first, so it is also the fallback when the stored sort
			// option matches neither entry.
			this.AvailableEpisodesSortings = new List<AvailableValue<Core.ViewModels.ShowDetails.EpisodesSortOption>>
				{
					new AvailableValue<Core.ViewModels.ShowDetails.EpisodesSortOption> { Value = Core.ViewModels.ShowDetails.EpisodesSortOption.AiredDateReverse, Label = Translations.EpisodesSorting_Label_AiredDateReverse },
					new AvailableValue<Core.ViewModels.ShowDetails.EpisodesSortOption> { Value = Core.ViewModels.ShowDetails.EpisodesSortOption.AiredDate, Label = Translations.EpisodesSorting_Label_AiredDate },
				};
			var resolveSetting = LocalSettingsService.Instance.Display_EpisodesSorting;
			this._selectedEpisodeSorting = this.AvailableEpisodesSortings.FirstOrDefault(a => a.Value == resolveSetting) ?? this.AvailableEpisodesSortings.FirstOrDefault();
		}

		private void BuildAvailableCommentsSortings()
		{
			// The order here is the order shown to the user. Likes comes first and is therefore
			// the fallback for an unknown stored value.
			this.AvailableCommentsSortings = new List<AvailableCommentsSorting>
				{
					new AvailableCommentsSorting { Value = Domain.Enums.CommentsSorting.Likes, Label = Translations.CommentsSorting_Label_Likes },
					new AvailableCommentsSorting { Value = Domain.Enums.CommentsSorting.Replies, Label = Translations.CommentsSorting_Label_Replies },
					new AvailableCommentsSorting { Value = Domain.Enums.CommentsSorting.Newest, Label = Translations.CommentsSorting_Label_Newest },
					new AvailableCommentsSorting { Value = Domain.Enums.CommentsSorting.Oldest, Label = Translations.CommentsSorting_Label_Oldest },
				};
			var resolveSetting = LocalSettingsService.Instance.Display_CommentsSorting;
			this._SelectedCommentsSorting = this.AvailableCommentsSortings.FirstOrDefault(a => a.Value == resolveSetting) ?? this.AvailableCommentsSortings.FirstOrDefault();
		}


		private void BuildAvailableEpisodeNumberFormats()
		{
			// Labels are previews rather than names. Each format string is filled with sample
			// numbers, season 12 and episode 6 for the season-based formats and 103 for the two
			// absolute ones, so the list shows what an episode number would look like. A
			// translation with fewer placeholders simply ignores the extra arguments.
			this.AvailableEpisodeNumberFormattings = new List<AvailableEpisodeNumberFormatting>
				{
					new AvailableEpisodeNumberFormatting { Value = Domain.Enums.EpisodeNumberFormat.SeasonAndEpisode, Label = string.Format(Translations.EpisodeFormat_SeasonAndEpisode, 12, 6) },
					new AvailableEpisodeNumberFormatting { Value = Domain.Enums.EpisodeNumberFormat.SeasonAndEpisodeLowerCase, Label = string.Format(Translations.EpisodeFormat_SeasonAndEpisodeLowerCase, 12, 6) },
					new AvailableEpisodeNumberFormatting { Value = Domain.Enums.EpisodeNumberFormat.SeasonAndEpisodePipeSeparated, Label = string.Format(Translations.EpisodeFormat_SeasonAndEpisodePipeSeparated, 12, 6) },
					new AvailableEpisodeNumberFormatting { Value = Domain.Enums.EpisodeNumberFormat.SeasonAndEpisodeSpaceSeparated, Label = string.Format(Translations.EpisodeFormat_SeasonAndEpisodeSpaceSeparated, 12, 6) },
					new AvailableEpisodeNumberFormatting { Value = Domain.Enums.EpisodeNumberFormat.SeasonAndEpisodeXSeparated, Label = string.Format(Translations.EpisodeFormat_SeasonAndEpisodeXSeparated, 12, 6) },
					new AvailableEpisodeNumberFormatting { Value = Domain.Enums.EpisodeNumberFormat.Absolute, Label = string.Format(Translations.EpisodeFormat_Absolute, 103) },
					new AvailableEpisodeNumberFormatting { Value = Domain.Enums.EpisodeNumberFormat.AbsoluteWithoutPrefix, Label = string.Format(Translations.EpisodeFormat_AbsoluteWithoutPrefix, 103) },
				};

			var resolveSetting = LocalSettingsService.Instance.Display_EpisodeNumberFormat;
			// An unknown stored format falls back to SeasonAndEpisode, the first entry.
			this._selectedEpisodeNumberFormatting = this.AvailableEpisodeNumberFormattings.FirstOrDefault(a => a.Value == resolveSetting) ?? this.AvailableEpisodeNumberFormattings.FirstOrDefault();

		}
		private void BuildAvailableMovieStartupPage()
		{
			// The labels reuse existing tab and panel header translations instead of dedicated
			// strings. Discover is first and is the fallback.
			this.AvailableMovieStartupPages = new List<AvailableMovieStartupPage>
			{
				new AvailableMovieStartupPage{ Value =  Domain.Enums.MovieStartupPage.Discover, Label = Translations.Global_TabSection_Discover.ToLower().Capitalize() },
				new AvailableMovieStartupPage{ Value =  Domain.Enums.MovieStartupPage.Watchlist, Label = Translations.MoviesLists_PanelHeader_Watchlist.ToLower().Capitalize() },
				new AvailableMovieStartupPage{ Value =  Domain.Enums.MovieStartupPage.Watched, Label = Translations.MoviesLists_PanelHeader_Watched.ToLower().Capitalize() },
				new AvailableMovieStartupPage{ Value =  Domain.Enums.MovieStartupPage.Collected, Label = Translations.MoviesLists_PanelHeader_Collected.ToLower().Capitalize() },
				new AvailableMovieStartupPage{ Value =  Domain.Enums.MovieStartupPage.ToRate, Label = Translations.MoviesLists_PanelHeader_MoviesToRate.ToLower().Capitalize() },
			};
			var resolveSetting = LocalSettingsService.Instance.Display_MovieStartupPage;
			this._selectedMovieStartupPage = this.AvailableMovieStartupPages.FirstOrDefault(a => a.Value == resolveSetting) ?? this.AvailableMovieStartupPages.FirstOrDefault();
		}

		private void BuildAvailableShowDetailsStartupPages()
		{
			// Default is listed first, so it is both the first choice shown and the value selected
			// when the stored page matches nothing.
			this.AvailableShowDetailsStartupPages = new List<AvailableShowDetailsStartupPage>
			{
				new AvailableShowDetailsStartupPage{ Value = Domain.Enums.ShowDetailsStartupPage.Default, Label = Translations.ShowDetailsStartupPage_DefaultChoice.ToLower().Capitalize() },
				new AvailableShowDetailsStartupPage{ Value = Domain.Enums.ShowDetailsStartupPage.EpisodeList, Label = Translations.ShowDetails_Episode_PanelTitle_Header.ToLower().Capitalize() },
				new AvailableShowDetailsStartupPage{ Value = Domain.Enums.ShowDetailsStartupPage.Infos, Label = Translations.ShowDetails_ShowInfo_PanelHeader_Header.ToLower().Capitalize() },
				new AvailableShowDetailsStartupPage{ Value = Domain.Enums.ShowDetailsStartupPage.News, Label = Translations.ShowDetails_ShowNews_PanelHeader_Header.ToLower().Capitalize() },
				new AvailableShowDetailsStartupPage{ Value = Domain.Enums.ShowDetailsStartupPage.Comments, Label = Translations.ShowDetails_ShowComments_PanelHeader_Header.ToLower().Capitalize() },
			};
			var resolveSetting = LocalSettingsService.Instance.Display_ShowDetailsStartupPage;
			this._selectedShowDetailsStartupPage = this.AvailableShowDetailsStartupPages.FirstOrDefault(a => a.Value == resolveSetting) ?? this.AvailableShowDetailsStartupPages.FirstOrDefault();
		}


		private void BuildAvailableStartupPage()
		{
			// Stats reuses the settings stats header for its label. Shows is the fallback for an
			// unknown stored page.
			this.AvailableStartupPages = new List<AvailableStartupPage>
			{
				new AvailableStartupPage{ Value = StartupPage.Shows, Label = Translations.Global_TabSection_YourShows.ToLower().Capitalize() },
				new AvailableStartupPage{ Value = StartupPage.Calendar, Label = Translations.Global_TabSection_Calendar.ToLower().Capitalize() },
				new AvailableStartupPage{ Value = StartupPage.History, Label = Translations.Global_TabSection_History.ToLower().Capitalize() },
				new AvailableStartupPage{ Value = StartupPage.Discover, Label = Translations.Global_TabSection_Discover.ToLower().Capitalize() },
				new AvailableStartupPage{ Value = StartupPage.Stats, Label = Translations.Settings_StatsHeader_Text.ToLower().Capitalize() }
			};
			var resolveSetting = LocalSettingsService.Instance.Display_StartupPage;
			this._selectedStartupPage = this.AvailableStartupPages.FirstOrDefault(a => a.Value == resolveSetting) ?? this.AvailableStartupPages.FirstOrDefault();
		}

		private void BuildSetAsSeenBehavior()
		{
			// The four actions are shown in this order. SetAsSeenAtCurrentDate is the fallback
			// when the stored action matches none of them.
			this.AvailableSetAsSeenActions = new List<AvailableSetAsSeenAction>
			{
				new AvailableSetAsSeenAction{ Value = SetAsSeenAction.SetAsSeenAtCurrentDate, Label = Translations.Settings_SetAsSeenBehavior_Code_SetAsSeenAtCurrentDate},
				new AvailableSetAsSeenAction{ Value = SetAsSeenAction.SetAsSeenAtAiredDate, Label = Translations.Settings_SetAsSeenBehavior_Code_SetAsSeenAtAiredDate},
				new AvailableSetAsSeenAction{ Value = SetAsSeenAction.SetAsSeenAtAGivenDate, Label = Translations.Settings_SetAsSeenBehavior_Code_SetAsSeenAtAGivenDate},
				new AvailableSetAsSeenAction{ Value = SetAsSeenAction.AskUserEachTime, Label = Translations.Settings_SetAsSeenBehavior_Code_AskUserEachTime},
			};
			var resolveSetting = LocalSettingsService.Instance.Data_SetAsSeenAction;
			this._selectedSetAsSeenAction = this.AvailableSetAsSeenActions.FirstOrDefault(a => a.Value == resolveSetting) ?? this.AvailableSetAsSeenActions.FirstOrDefault();
		}

		private void BuildAvailableTrackingTargets()
		{
			// Both is listed first and is selected when the stored target matches none of the
			// three values.
			this.AvailableTrackingTargets = new List<AvailableTrackingTarget>
			{
				new AvailableTrackingTarget{ Value = TrackingTarget.Both, Label = Translations.Settings_Data_TrackingTarget_Both},
				new AvailableTrackingTarget{ Value = TrackingTarget.Collection, Label = Translations.Settings_Data_TrackingTarget_Collection},
				new AvailableTrackingTarget{ Value = TrackingTarget.Watchlist, Label = Translations.Settings_Data_TrackingTarget_Watchlist}
			};
			var resolveSetting = LocalSettingsService.Instance.Data_TrackingTarget;
			this._selectedTrackingTarget = this.AvailableTrackingTargets.FirstOrDefault(a => a.Value == resolveSetting) ?? this.AvailableTrackingTargets.FirstOrDefault();
		}

		private void BuildAvailableFontSizesOptions()
		{
			// AvailableFontSizes is an auto-property, so assigning it raises no change
			// notification, unlike the other lists. It is set only here, during construction,
			// before any binding reads it.
			this.AvailableFontSizes = new List<AvailableFontSize>
			{
				new AvailableFontSize{ Value = MiroviaFontSize.ExtraSmall, Label = Translations.Settings_UICustom_Code_MiroviaFontSize_Smaller},
				new AvailableFontSize{ Value = MiroviaFontSize.Small, Label = Translations.Settings_UICustom_Code_MiroviaFontSize_Small},
				new AvailableFontSize{ Value = MiroviaFontSize.Normal, Label = Translations.Settings_UICustom_Code_MiroviaFontSize_Normal},
				new AvailableFontSize{ Value = MiroviaFontSize.Big, Label = Translations.Settings_UICustom_Code_MiroviaFontSize_Big},
				new AvailableFontSize{ Value = MiroviaFontSize.Bigger, Label = Translations.Settings_UICustom_Code_MiroviaFontSize_Bigger},
			};
			var resolveSetting = LocalSettingsService.Instance.UI_FontSize;
			// An unknown stored size falls back to ExtraSmall, the first and smallest entry.
			this._selectedFontSize = this.AvailableFontSizes.FirstOrDefault(a => a.Value == resolveSetting) ?? this.AvailableFontSizes.FirstOrDefault();
		}

		private void BuildThemesOptions()
		{
			// Themes have no Value. The light theme is identified by IsWhiteTheme, which
			// SelectedTheme writes back as UI_IsLightThemeSelected.
			this.AvailableThemes = new List<AvailableTheme>
			{
				new AvailableTheme{ Name = Translations.Settings_UITheme_Dark },
				new AvailableTheme{ Name = Translations.Settings_UITheme_Light, IsWhiteTheme = true }
			};

			// UI_IsLightThemeSelected is a plain flag: true picks the light entry and false picks
			// the dark one.
			var resolveSetting = LocalSettingsService.Instance.UI_IsLightThemeSelected;
			// The list order matters: the light theme must stay last and the dark theme first for
			// this index-based pick.
			this.SelectedTheme = resolveSetting ? this.AvailableThemes.LastOrDefault() : this.AvailableThemes.FirstOrDefault();
		}

		private void BuildBackgroundSyncFrequencyOptions()
		{
			// Seven frequencies from 30 minutes to 24 hours. _30Minutes is first and is the
			// fallback for an unknown stored value.
			this.AvailableAvailableBackgroundSyncFrequencies = new List<AvailableBackgroundSyncFrequency>
			{
				new AvailableBackgroundSyncFrequency{ Value = BackgroundSyncFrequency._30Minutes, Label = Translations.Settings_BackgroundSyncFrequency_Code_30Minutes},
				new AvailableBackgroundSyncFrequency{ Value = BackgroundSyncFrequency._1Hour, Label = Translations.Settings_BackgroundSyncFrequency_Code_60Minutes},
				new AvailableBackgroundSyncFrequency{ Value = BackgroundSyncFrequency._2Hours, Label = Translations.Settings_BackgroundSyncFrequency_Code_2Hours},
				new AvailableBackgroundSyncFrequency{ Value = BackgroundSyncFrequency._4Hours, Label = Translations.Settings_BackgroundSyncFrequency_Code_4Hours},
				new AvailableBackgroundSyncFrequency{ Value = BackgroundSyncFrequency._6Hours, Label = Translations.Settings_BackgroundSyncFrequency_Code_6Hours},
				new AvailableBackgroundSyncFrequency{ Value = BackgroundSyncFrequency._12Hours, Label = Translations.Settings_BackgroundSyncFrequency_Code_12Hours},
				new AvailableBackgroundSyncFrequency{ Value = BackgroundSyncFrequency._24Hours, Label = Translations.Settings_BackgroundSyncFrequency_Code_24Hours}
			};

			var resolveSetting = LocalSettingsService.Instance.BackgroundSync_Frequency;
			// Assigning through the property is intentional: the setter skips side effects on this
			// first call (see _selectedBackgroundSyncFrequencySetsOnce).
			this.SelectedBackgroundSyncFrequency = this.AvailableAvailableBackgroundSyncFrequencies.FirstOrDefault(a => a.Value == resolveSetting) ?? this.AvailableAvailableBackgroundSyncFrequencies.FirstOrDefault();
		}

		private void BuildSyncTriggerOptions()
		{
			// The choices are built into a local list and searched there, so the lookup does not
			// depend on the AvailableSyncTriggers that is still bound at that moment.
			var values = new List<AvailableSyncTrigger>
			{
				new AvailableSyncTrigger{ Value = SyncTrigger._12Hours, Label = Translations.Settings_SyncTrigger_Code_12Hours},
				new AvailableSyncTrigger{ Value = SyncTrigger._24Hours, Label = Translations.Settings_SyncTrigger_Code_24Hours},
				new AvailableSyncTrigger{ Value = SyncTrigger._48Hours, Label = Translations.Settings_SyncTrigger_Code_48Hours},
				new AvailableSyncTrigger{ Value = SyncTrigger._7Days, Label = Translations.Settings_SyncTrigger_Code_7Days},
				new AvailableSyncTrigger{ Value = SyncTrigger._Manually, Label = Translations.Settings_SyncTrigger_Code_Manually},
				new AvailableSyncTrigger{ Value = SyncTrigger.EveryLaunch, Label = Translations.Settings_SyncTrigger_Code_EveryLaunch},
			};

			var resolveSetting = LocalSettingsService.Instance.Sync_SyncTrigger;
			// The selection is made before AvailableSyncTriggers is replaced, so the bound list
			// changes after the selected item does.
			SelectedSyncTrigger = values.FirstOrDefault(a => a.Value == resolveSetting) ?? values.FirstOrDefault();

			// Assigned through the public setter, which raises a change so the picker picks up the
			// relabelled entries after a language switch.
			this.AvailableSyncTriggers = values;
		}

		private void BuildWhereToWatchOptions()
		{
			// Each entry's value is the mapping key, and its label is built from the first tuple
			// item of the mapping value.
			this.AvailableWhereToWatchs = JustWatchConstants.Mappings.Select(k => new AvailableValue<string>(k.Key, "Justwatch " + k.Value.Item1)).ToList();

			var resolveSetting = LocalSettingsService.Instance.JustwatchSelectedCountry;
			// Going through the setter on load rewrites the stored country and sends an analytics
			// event on every construction. If the mapping is empty, the selection is null and the
			// setter throws.
			this.SelectedWhereToWatch = this.AvailableWhereToWatchs.FirstOrDefault(a => a.Value == resolveSetting) ?? this.AvailableWhereToWatchs.FirstOrDefault();
		}


		private void BuildLanguageOptions()
		{
			// Labels are the languages' own names and are not translated, so this list is not
			// rebuilt when the app language changes. English is the fallback.
			this.AvailableAppLanguages = new List<AvailableAppLanguage>
			{
				new AvailableAppLanguage{ Label = "English", Value = AvailableLanguages.English},
				new AvailableAppLanguage{ Label = "Español", Value = AvailableLanguages.Spanish},
				new AvailableAppLanguage{ Label = "Français", Value = AvailableLanguages.French},
				new AvailableAppLanguage{ Label = "Italiano", Value = AvailableLanguages.Italian},
				new AvailableAppLanguage{ Label = "Português", Value = AvailableLanguages.Portuguese},
				new AvailableAppLanguage{ Label = "Português do Brasil", Value = AvailableLanguages.Brazil},
			};
			var resolveSetting = LocalSettingsService.Instance.UI_SelectedLanguage;
			// The setter is private and sends analytics only when a previous selection exists, so
			// this initial load stays silent.
			this.SelectedAppLanguage = this.AvailableAppLanguages.FirstOrDefault(a => a.Value == resolveSetting) ?? this.AvailableAppLanguages.FirstOrDefault();
		}

		private void BuildDataLanguageOptions()
		{
			// The data-language list is longer than the app-language list and in a different
			// order. It is likewise untranslated, with English first as the fallback.
			this.AvailableAppDataLanguages = new List<AvailableAppLanguage>
			{
				new AvailableAppLanguage{ Label = "English", Value = AvailableLanguages.English},
				new AvailableAppLanguage{ Label = "Français", Value = AvailableLanguages.French},
				new AvailableAppLanguage{ Label = "Português", Value = AvailableLanguages.Portuguese},
				new AvailableAppLanguage{ Label = "Español", Value = AvailableLanguages.Spanish},

				new AvailableAppLanguage{ Label = "russkiy yazyk", Value = AvailableLanguages.Russian },
				new AvailableAppLanguage{ Label = "Italiano", Value = AvailableLanguages.Italian },
				new AvailableAppLanguage{ Label = "ελληνικά", Value = AvailableLanguages.Greek },
				new AvailableAppLanguage{ Label = "Polski", Value = AvailableLanguages.Polish },
				new AvailableAppLanguage{ Label = "Deutsch", Value = AvailableLanguages.German },
				new AvailableAppLanguage{ Label = "עברית", Value = AvailableLanguages.Hebrew },
				new AvailableAppLanguage{ Label = "Nederlands", Value = AvailableLanguages.Dutch },
			};
			var resolveSetting = LocalSettingsService.Instance.UI_SelectedDataLanguage;
			// Goes through the private setter, which sees no previous selection here, so no
			// analytics are sent and nothing is persisted.
			this.SelectedAppDataLanguage = this.AvailableAppDataLanguages.FirstOrDefault(a => a.Value == resolveSetting) ?? this.AvailableAppDataLanguages.FirstOrDefault();
		}

		private void BuildColorsOptions()
		{
			// Each hex string becomes a new AvailableColor, so a rebuild would produce fresh
			// objects that the reference comparison on navigation treats as different.
			this.AvailableColors = Colors.Select(hex => new AvailableColor { ColorHexa = hex }).ToList();

			var resolveSetting = LocalSettingsService.Instance.UI_SelectedFontColor;
			// Stored colours are matched by exact hex string. An unknown value falls back to the
			// first colour in Colors.
			this.SelectedColor = this.AvailableColors.FirstOrDefault(c => c.ColorHexa == resolveSetting) ?? this.AvailableColors.FirstOrDefault();

		}

		private void BuildSortOptions()
		{
			// Eight options in pairs of ascending and reverse order. Both home sorts pick from
			// this same list, and Alphabetic is the fallback for either.
			this.AvailableSorts = new List<AvailableSort>
			{
				new AvailableSort { Label = Translations.Settings_Display_Code_SortOption_Alphabetic, Value = HomeSortOption.Alphabetic },
				new AvailableSort { Label = Translations.Settings_Display_Code_SortOption_AlphabeticReverse, Value = HomeSortOption.AlphabeticReverse },

				new AvailableSort { Label = Translations.Settings_Display_Code_SortOption_LastActionTime, Value = HomeSortOption.LastActionTime },
				new AvailableSort { Label = Translations.Settings_Display_Code_SortOption_LastActionTimeReverse, Value = HomeSortOption.LastActionTimeReverse },

				new AvailableSort { Label = Translations.Settings_Display_Code_SortOption_NextEpisodeAiredDate, Value = HomeSortOption.NextEpisodeAiredDate },
				new AvailableSort { Label = Translations.Settings_Display_Code_SortOption_NextEpisodeAiredDateReverse, Value = HomeSortOption.NextEpisodeAiredDateReverse },

				new AvailableSort { Label = Translations.Settings_Display_Code_SortOption_EpisodeToSee, Value = HomeSortOption.NbEpisodeToSee },
				new AvailableSort { Label = Translations.Settings_Display_Code_SortOption_EpisodeToSeeReverse, Value = HomeSortOption.NbEpisodeToSeeReverse },
			};

			var settingSort = LocalSettingsService.Instance.Data_HomeSortChoice;
			// The fields are assigned directly, so when this method runs again after an app
			// language change it neither rewrites the stored sorts, refreshes shows nor sends
			// analytics.
			this._selectedSort = this.AvailableSorts.FirstOrDefault(s => s.Value == settingSort) ?? this.AvailableSorts.FirstOrDefault();

			settingSort = LocalSettingsService.Instance.Data_HomeSortChoiceForShowsWithNoEpisodeToWatch;
			this._selectedSortForGroupsWithNoEpisodeToSee = this.AvailableSorts.FirstOrDefault(s => s.Value == settingSort) ?? this.AvailableSorts.FirstOrDefault();
			// Only SelectedSort is raised, even though both sort fields were assigned directly.
			this.RaisePropertyChanged(() => this.SelectedSort);
		}
		private void BuildAvailableNotificationDelays()
		{
			// 19 delays: None, then 11 before-air delays, then the 7 entries whose names end in
			// After. The order shown to the user is the order of this list.
			this.AvailableNotificationDelays = new List<AvailableNotificationDelay>
			{
				new AvailableNotificationDelay { Label = Translations.Settings_Display_Code_NotificationDelay_None, Value = NotificationDelay.None },
				new AvailableNotificationDelay { Label = Translations.Settings_Display_Code_NotificationDelay_5Minutes, Value = NotificationDelay._5Minutes },
				new AvailableNotificationDelay { Label = Translations.Settings_Display_Code_NotificationDelay_15Minutes, Value = NotificationDelay._15Minutes },
				new AvailableNotificationDelay { Label = Translations.Settings_Display_Code_NotificationDelay_60Minutes, Value = NotificationDelay._60Minutes },
				new AvailableNotificationDelay { Label = Translations.Settings_Display_Code_NotificationDelay_2Hours, Value = NotificationDelay._2Hours },
				new AvailableNotificationDelay { Label = Translations.Settings_Display_Code_NotificationDelay_3Hours, Value = NotificationDelay._3Hours },
				new AvailableNotificationDelay { Label = Translations.Settings_Display_Code_NotificationDelay_6Hours, Value = NotificationDelay._6Hours },
				new AvailableNotificationDelay { Label = Translations.Settings_Display_Code_NotificationDelay_8Hours, Value = NotificationDelay._8Hours },
				new AvailableNotificationDelay { Label = Translations.Settings_Display_Code_NotificationDelay_10Hours, Value = NotificationDelay._10Hours },
				new AvailableNotificationDelay { Label = Translations.Settings_Display_Code_NotificationDelay_12Hours, Value = NotificationDelay._12Hours },
				new AvailableNotificationDelay { Label = Translations.Settings_Display_Code_NotificationDelay_ADay, Value = NotificationDelay._ADay },
				new AvailableNotificationDelay { Label = Translations.Settings_Display_Code_NotificationDelay_AWeek, Value = NotificationDelay._AWeek },
				new AvailableNotificationDelay { Label = Translations.Settings_Display_Code_NotificationDelay_5MinutesAfter, Value = NotificationDelay._5MinutesAfter },
				new AvailableNotificationDelay { Label = Translations.Settings_Display_Code_NotificationDelay_15MinutesAfter, Value = NotificationDelay._15MinutesAfter },
				new AvailableNotificationDelay { Label = Translations.Settings_Display_Code_NotificationDelay_60MinutesAfter, Value = NotificationDelay._60MinutesAfter },
				new AvailableNotificationDelay { Label = Translations.Settings_Display_Code_NotificationDelay_2HoursAfter, Value = NotificationDelay._2HoursAfter },
				new AvailableNotificationDelay { Label = Translations.Settings_Display_Code_NotificationDelay_12HoursAfter, Value = NotificationDelay._12HoursAfter },
				new AvailableNotificationDelay { Label = Translations.Settings_Display_Code_NotificationDelay_ADayAfter, Value = NotificationDelay._ADayAfter },
				new AvailableNotificationDelay { Label = Translations.Settings_Display_Code_NotificationDelay_AWeekAfter, Value = NotificationDelay._AWeekAfter },
			};

			var settingSort = LocalSettingsService.Instance.LiveTile_NotificationDelay;
			// An unknown stored delay falls back to the first entry, None.
			this._selectedNotificationDelay = this.AvailableNotificationDelays.FirstOrDefault(s => s.Value == settingSort);

			// Same fallback as the ?? used in the other Build methods, written as an if.
			if (this._selectedNotificationDelay == null)
			{
				this._selectedNotificationDelay = this.AvailableNotificationDelays.FirstOrDefault();
			}

			// Needed because the field was set directly, so no change had been raised for the
			// selection.
			this.RaisePropertyChanged(() => this.SelectedNotificationDelay);
		}

		private void BuildAvailableDateFormatting()
		{
			// The labels are the date patterns themselves, not translations. An unknown stored
			// value falls back to France, shown as dd/MM/yyyy.
			this.AvailableDateFormattings = new List<AvailableDateFormatting>
			{
				new AvailableDateFormatting { Label = "dd/MM/yyyy", Value = DateFormatting.France },
				new AvailableDateFormatting { Label = "MM/dd/yyyy", Value = DateFormatting.UnitedState },
			};

			var formatting = LocalSettingsService.Instance.Display_DateFormatting;
			this._selectedDateFormatting = this.AvailableDateFormattings.FirstOrDefault(s => s.Value == formatting) ?? this.AvailableDateFormattings.FirstOrDefault();
			// The change is raised by hand because the field was assigned directly rather than
			// through the setter.
			this.RaisePropertyChanged(() => this.SelectedDateFormatting);
		}
		private void BuildAvailableHomeNavigationSystems()
		{
			// Responsive is first and is the fallback for an unknown stored value. Its label, like
			// the others, comes from the translations.
			this.AvailableHomeNavigationSystems = new List<AvailableHomeNavigationSystem>
			{
				new AvailableHomeNavigationSystem { Label = Translations.HomeNavigationSystem_Responsive, Value = HomeNavigationSystem.Responsive },
				new AvailableHomeNavigationSystem { Label = Translations.HomeNavigationSystem_Bottom, Value = HomeNavigationSystem.BottomBar },
				new AvailableHomeNavigationSystem { Label = Translations.HomeNavigationSystem_Top, Value = HomeNavigationSystem.Tabs },
			};
			var formatting = LocalSettingsService.Instance.UI_HomeNavigationSystem;
			this._selectedHomeNavigationSystem = this.AvailableHomeNavigationSystems.FirstOrDefault(s => s.Value == formatting) ?? this.AvailableHomeNavigationSystems.FirstOrDefault();
			this.RaisePropertyChanged(() => this.SelectedHomeNavigationSystem);
		}

		/// <summary>
		/// The setter is private. BuildSortOptions replaces the list, including after an app
		/// language change, to pick up new labels.
		/// </summary>
		public List<AvailableSort> AvailableSorts
		{
			get => this._availableSorts;
			private set => this.SetProperty(ref this._availableSorts, value);
		}

		public AvailableSort SelectedSort
		{
			get => this._selectedSort;
			set
			{
				// Setters ignore null, so a cleared selection in the UI never overwrites the
				// stored value.
				if (this.SetProperty(ref this._selectedSort, value) && value != null)
				{
					// The setting is written before RaiseShowsNeedRefresh, so listeners that read
					// Data_HomeSortChoice during the refresh already see the new sort.
					LocalSettingsService.Instance.Data_HomeSortChoice = value.Value;
					Mediator.RaiseShowsNeedRefresh();
					ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedSort");
				}
			}
		}

		/// <summary>
		/// Sort used for shows with no episode left to watch. It shares AvailableSorts with
		/// SelectedSort but is stored under its own setting.
		/// </summary>
		public AvailableSort SelectedSortForGroupsWithNoEpisodeToSee
		{
			get => this._selectedSortForGroupsWithNoEpisodeToSee;
			set
			{
				if (this.SetProperty(ref this._selectedSortForGroupsWithNoEpisodeToSee, value) && value != null)
				{
					LocalSettingsService.Instance.Data_HomeSortChoiceForShowsWithNoEpisodeToWatch = value.Value;
					Mediator.RaiseShowsNeedRefresh();
					ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedSortForGroupsWithNoEpisodeToSee");
				}
			}
		}

        public List<AvailableValue<bool>> AvailableNotificationStyles
        {
            get => this._availableNotificationStyles;
            private set => this.SetProperty(ref this._availableNotificationStyles, value);
        }

        public AvailableValue<bool> SelectedNotificationStyle
        {
            get => this._selectedNotificationStyle;
            set
            {
                if (this.SetProperty(ref this._selectedNotificationStyle, value) && value != null)
                {
                    // The flag is stored before notification management starts, so the rebuild
                    // reads the new style.
                    LocalSettingsService.Instance.Notitifications_IsUsingCustomOnes = value.Value;
                    // The returned task is not awaited, so notifications and tiles are rebuilt in
                    // the background.
                    ServiceLocatorMirovia.NotificationsService.ManageNotificationsAndTilesAsync();
                    ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedNotificationStyle");
                }
            }
        }




		public List<AvailableSeasonCollapsingMode> AvailableSeasonCollapsingModes
		{
			get => this._AvailableSeasonCollapsingModes;
			private set => this.SetProperty(ref this._AvailableSeasonCollapsingModes, value);
		}

		/// <summary>
		/// Only persisted and reported. Nothing is refreshed here, so the new mode applies wherever
		/// Display_SeasonCollapsingMode is read next.
		/// </summary>
		public AvailableValue<SeasonCollapsingMode> SelectedSeasonCollapsingMode
		{
			get => this._selectedSeasonCollapsingMode;
			set
			{
				if (this.SetProperty(ref this._selectedSeasonCollapsingMode, value) && value != null)
				{
					LocalSettingsService.Instance.Display_SeasonCollapsingMode = value.Value;
					ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedSeasonCollapsingMode");
				}
			}
		}

		public List<AvailableNotificationDelay> AvailableNotificationDelays
		{
			get => this._availableNotificationDelays;
			private set => this.SetProperty(ref this._availableNotificationDelays, value);
		}

		public AvailableNotificationDelay SelectedNotificationDelay
		{
			get => this._selectedNotificationDelay;
			set
			{
				if (this.SetProperty(ref this._selectedNotificationDelay, value) && value != null)
				{
					// The delay is stored first, then notifications and tiles are rebuilt without
					// awaiting, so the new schedule uses the new delay.
					LocalSettingsService.Instance.LiveTile_NotificationDelay = value.Value;
					ServiceLocatorMirovia.NotificationsService.ManageNotificationsAndTilesAsync();
					ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedNotificationDelay");
				}
			}
		}

		public List<AvailableHomeNavigationSystem> AvailableHomeNavigationSystems
		{
			get => this._AvailableHomeNavigationSystems;
			private set => this.SetProperty(ref this._AvailableHomeNavigationSystems, value);
		}

		public AvailableHomeNavigationSystem SelectedHomeNavigationSystem
		{
			get => this._selectedHomeNavigationSystem;
			set
			{
				if (this.SetProperty(ref this._selectedHomeNavigationSystem, value) && value != null)
				{
					// Only persisted and reported. No refresh or restart reminder is triggered
					// from here.
					LocalSettingsService.Instance.UI_HomeNavigationSystem = value.Value;
					ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedHomeNavigationSystem");
				}
			}
		}

		public AvailableBackgroundSyncFrequency SelectedBackgroundSyncFrequency
		{
			get => this._selectedBackgroundSyncFrequency;
			set
			{
				if (this.SetProperty(ref this._selectedBackgroundSyncFrequency, value) && value != null)
				{
					// The first non-null assignment comes from BuildBackgroundSyncFrequencyOptions
					// in the constructor. It is skipped here so that loading the stored value
					// neither writes it back, restarts background sync nor sends analytics. Only
					// later choices do.
					if (this._selectedBackgroundSyncFrequencySetsOnce)
					{
						LocalSettingsService.Instance.BackgroundSync_Frequency = value.Value;
						// The sync management service is resolved on each call, and
						// StartOrDisableAsync runs without being awaited, so the setter returns
						// before background sync has been rescheduled.
						ServiceLocator.Resolve<IBackgroundSyncManagementService>().StartOrDisableAsync();
						ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedBackgroundSyncFrequency");
					}
					// Set after the first successful change, so every later selection persists and
					// restarts sync. Assigning the same item again makes SetProperty return false
					// and leaves the flag untouched.
					this._selectedBackgroundSyncFrequencySetsOnce = true;
				}
			}
		}

		public AvailableFontSize SelectedFontSize
		{
			get => this._selectedFontSize;
			set
			{
				if (this.SetProperty(ref this._selectedFontSize, value) && value != null)
				{
					// The font size is stored immediately, and the reminder tells the user it will
					// only show after a restart.
					LocalSettingsService.Instance.UI_FontSize = value.Value;
					DisplayChangeOnlyVisibleOnNextRestart();
					ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedFontSize");
				}
			}
		}

		/// <summary>
		/// Unlike most lists here, the setter is public and raises a change through SetProperty.
		/// </summary>
		public List<AvailableBackgroundSyncFrequency> AvailableAvailableBackgroundSyncFrequencies
		{
			get => this._availableAvailableBackgroundSyncFrequencies;
			set => this.SetProperty(ref this._availableAvailableBackgroundSyncFrequencies, value);
		}

		public AvailableSyncTrigger SelectedSyncTrigger
		{
			get => this._selectedSyncTrigger;
			set
			{
				// The trigger is captured before SetProperty replaces the field. Only the first
				// assignment, from the constructor, sees null and skips analytics. Rebuilding the
				// options after a language change does send the event, since a selection already
				// exists.
				var wasSelected = this._selectedSyncTrigger != null;
				if (this.SetProperty(ref this._selectedSyncTrigger, value))
				{
					// There is no null check here, unlike most other setters, so a null value
					// throws once SetProperty reports a change.
					LocalSettingsService.Instance.Sync_SyncTrigger = value.Value;

					if (wasSelected)
					{
						ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedSyncTrigger");
					}
				}
			}
		}

		public AvailableValue<string> SelectedWhereToWatch
		{
			get => this._selectedWhereToWatch;
			set
			{
				if (this.SetProperty(ref this._selectedWhereToWatch, value))
				{
					// Reached both on user picks and during construction, so the country is
					// written back and analytics are sent each time the view model is built.
					LocalSettingsService.Instance.JustwatchSelectedCountry = value.Value;
					ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedWhereToWatch");
				}
			}
		}

		public List<AvailableValue<string>> AvailableWhereToWatchs
		{
			get => this._availableWhereToWatchs;
			private set => this.SetProperty(ref this._availableWhereToWatchs, value);
		}

		public AvailableTrackingTarget SelectedTrackingTarget
		{
			get => this._selectedTrackingTarget;
			set
			{
				if (this.SetProperty(ref this._selectedTrackingTarget, value))
				{
					// The tracking target is persisted and reported on every change. Nothing else
					// reacts here.
					LocalSettingsService.Instance.Data_TrackingTarget = value.Value;
					ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedTrackingTarget");
				}
			}
		}

		public List<AvailableTrackingTarget> AvailableTrackingTargets
		{
			get => this._availableTrackingTargets;
			private set => this.SetProperty(ref this._availableTrackingTargets, value);
		}


		public AvailableSetAsSeenAction SelectedSetAsSeenAction
		{
			get => this._selectedSetAsSeenAction;
			set
			{
				if (this.SetProperty(ref this._selectedSetAsSeenAction, value))
				{
					// Stored as the behaviour to apply when an item is marked as seen. The setter
					// only persists and reports it.
					LocalSettingsService.Instance.Data_SetAsSeenAction = value.Value;
					ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedSetAsSeenAction");
				}
			}
		}

		public List<AvailableSetAsSeenAction> AvailableSetAsSeenActions
		{
			get => this._availableSetAsSeenActions;
			private set => this.SetProperty(ref this._availableSetAsSeenActions, value);
		}

		public AvailableMovieStartupPage SelectedMovieStartupPage
		{
			get => this._selectedMovieStartupPage;
			set
			{
				if (this.SetProperty(ref this._selectedMovieStartupPage, value))
				{
					// Stored for the movies section to read when it next opens. Only persistence
					// and analytics happen here.
					LocalSettingsService.Instance.Display_MovieStartupPage = value.Value;
					ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedMovieStartupPage");
				}
			}
		}

		public List<AvailableMovieStartupPage> AvailableMovieStartupPages
		{
			get => this._availableMovieStartupPages;
			private set => this.SetProperty(ref this._availableMovieStartupPages, value);
		}

		public AvailableShowDetailsStartupPage SelectedShowDetailsStartupPage
		{
			get => this._selectedShowDetailsStartupPage;
			set
			{
				if (this.SetProperty(ref this._selectedShowDetailsStartupPage, value))
				{
					// Persisted and reported. The first entry, Default, is also what the
					// constructor selects for an unknown stored page.
					LocalSettingsService.Instance.Display_ShowDetailsStartupPage = value.Value;
					ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedShowDetailsStartupPage");
				}
			}
		}

		public List<AvailableShowDetailsStartupPage> AvailableShowDetailsStartupPages
		{
			get => this._AvailableShowDetailsStartupPages;
			private set => this.SetProperty(ref this._AvailableShowDetailsStartupPages, value);
		}

		public AvailableStartupPage SelectedStartupPage
		{
			get => this._selectedStartupPage;
			set
			{
				if (this.SetProperty(ref this._selectedStartupPage, value))
				{
					// Persisted and reported. The page is read from the settings when the app next
					// starts, so nothing is refreshed here.
					LocalSettingsService.Instance.Display_StartupPage = value.Value;
					ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedStartupPage");
				}
			}
		}

		public List<AvailableStartupPage> AvailableStartupPages
		{
			get => this._availableStartupPages;
			private set => this.SetProperty(ref this._availableStartupPages, value);
		}

		/// <summary>
		/// The setter is public, and BuildSyncTriggerOptions assigns through it after choosing the
		/// selection.
		/// </summary>
		public List<AvailableSyncTrigger> AvailableSyncTriggers
		{
			get => this._availableSyncTriggers;
			set => this.SetProperty(ref this._availableSyncTriggers, value);
		}

		/// <summary>
		/// A plain auto-property: replacing it raises no change, and it is only set during
		/// construction.
		/// </summary>
		public List<AvailableFontSize> AvailableFontSizes { get; private set; }

		/// <summary>
		/// Private setter. Only BuildLanguageOptions and UpdateSelectedAppLanguageAsync assign it,
		/// and it never persists the language itself.
		/// </summary>
		public AvailableAppLanguage SelectedAppLanguage
		{
			get => this._selectedAppLanguage;
			private set
			{
				var wasSelected = this._selectedAppLanguage != null;
				if (this.SetProperty(ref this._selectedAppLanguage, value) && wasSelected)
                {
                    ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedAppLanguage");
                }
            }
        }

		public List<AvailableAppLanguage> AvailableAppLanguages
		{
			get => this._availableAppLanguages;
			private set => this.SetProperty(ref this._availableAppLanguages, value);
		}

		/// <summary>
		/// Private setter. UpdateSelectedAppDataLanguageAsync writes UI_SelectedDataLanguage itself
		/// right after assigning this property.
		/// </summary>
		public AvailableAppLanguage SelectedAppDataLanguage
		{
			get => this._selectedAppDataLanguage;
			private set
			{
				var wasSelected = this._selectedAppDataLanguage != null;
				if (this.SetProperty(ref this._selectedAppDataLanguage, value) && wasSelected)
				{
					ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedAppDataLanguage");
				}
			}
		}

		public List<AvailableAppLanguage> AvailableAppDataLanguages
		{
			get => this._availableAppDataLanguages;
			private set => this.SetProperty(ref this._availableAppDataLanguages, value);
		}

		public AvailableDateFormatting SelectedDateFormatting
		{
			get => this._selectedDateFormatting;
			set
			{
				if (this.SetProperty(ref this._selectedDateFormatting, value))
				{
					// A null value skips persisting, but notifications, the restart reminder and
					// analytics still run.
					if (value != null)
					{
						LocalSettingsService.Instance.Display_DateFormatting = value.Value;
					}
					// The rebuild starts after the new format is stored, so tiles and
					// notifications use it. The rest of the UI only shows it after a restart,
					// hence the reminder.
					ServiceLocatorMirovia.NotificationsService.ManageNotificationsAndTilesAsync();
					DisplayChangeOnlyVisibleOnNextRestart();
					ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedDateFormatting");
				}
			}
		}

		public List<AvailableDateFormatting> AvailableDateFormattings
		{
			get => this._availableDateFormattings;
			private set => this.SetProperty(ref this._availableDateFormattings, value);
		}

		public AvailableEpisodeNumberFormatting SelectedEpisodeNumberFormatting
		{
			get => this._selectedEpisodeNumberFormatting;
			// Private, so the view cannot assign it directly and must call
			// SetSelectedEpisodeNumberFormattingAsync, which also rebuilds home data. Analytics
			// are sent even when the value is null.
			private set
			{
				if (this.SetProperty(ref this._selectedEpisodeNumberFormatting, value))
				{
					if (value != null)
					{
						LocalSettingsService.Instance.Display_EpisodeNumberFormat = value.Value;
					}
					ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedAvailableEpisodeNumberFormatting");

				}
			}
		}

		/// <summary>
		/// There is no try or catch here, so an exception from the home info query reaches the
		/// caller. IsLoading is not touched either.
		/// </summary>
		public async Task SetSelectedEpisodeNumberFormattingAsync(AvailableEpisodeNumberFormatting s)
		{
			this.SelectedEpisodeNumberFormatting = s;
			// The new format is applied before the home info is rebuilt, so CreateInfoOnHomesQuery
			// formats episode numbers with it. Shows are refreshed only after the query has
			// finished.
			var dataLanguage = LocalSettingsService.Instance.UI_SelectedDataLanguage;
			var usesSpecialsEpisodesInEpisodeLeftCount = LocalSettingsService.Instance.Data_UsesSpecialsEpisodesInEpisodeLeftCount;

			await new CreateInfoOnHomesQuery(dataLanguage, DateFormatHelper.GetFormattedValueForDate, EpisodeNumberFormatter.FormatEpisodeNumber, usesSpecialsEpisodesInEpisodeLeftCount)
				.ExecuteAsync();

			Mediator.RaiseShowsNeedRefresh();
		}

		public List<AvailableEpisodeNumberFormatting> AvailableEpisodeNumberFormattings
		{
			get => this._availableEpisodeNumberFormatting;
			private set => this.SetProperty(ref this._availableEpisodeNumberFormatting, value);
		}


		public AvailableCommentsSorting SelectedAvailableCommentsSorting
		{
			get => this._SelectedCommentsSorting;
			set
			{
				if (this.SetProperty(ref this._SelectedCommentsSorting, value))
				{
					// Persisted and reported. The comments order is read from the settings by
					// whichever screen lists comments.
					LocalSettingsService.Instance.Display_CommentsSorting = value.Value;
					ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedAvailableCommentsSorting");

				}
			}
		}

		public List<AvailableCommentsSorting> AvailableCommentsSortings
		{
			get => this._availableCommentsSortings;
			private set => this.SetProperty(ref this._availableCommentsSortings, value);
		}
		public AvailableValue<int> SelectedGridModeItemsByRow
		{
			get => this._selectedGridModeItemsByRow;
			set
			{
				if (this.SetProperty(ref this._selectedGridModeItemsByRow, value))
				{
					// The default entry stores -1 as the value. Any other choice stores its count,
					// 1 to 12.
					LocalSettingsService.Instance.GridModeItemsByRow = value.Value;
					ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedGridModeItemsByRow");

				}
			}
		}

		public List<AvailableValue<int>> AvailableGridModeItemsByRow
		{
			get => this._availableGridModeItemsByRow;
			private set => this.SetProperty(ref this._availableGridModeItemsByRow, value);
		}
		public AvailableValue<Core.ViewModels.ShowDetails.EpisodesSortOption> SelectedAvailableEpisodesSorting
		{
			get => this._selectedEpisodeSorting;
			set
			{
				if (this.SetProperty(ref this._selectedEpisodeSorting, value))
				{
					// Persisted and reported only. No refresh is raised, so the new order shows
					// where Display_EpisodesSorting is read next.
					LocalSettingsService.Instance.Display_EpisodesSorting = value.Value;
					ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedAvailableEpisodesSorting");
				}
			}
		}

		public List<AvailableValue<Core.ViewModels.ShowDetails.EpisodesSortOption>> AvailableEpisodesSortings
		{
			get => this._availableEpisodesSortings;
			private set => this.SetProperty(ref this._availableEpisodesSortings, value);
		}

		/// <summary>
		/// Private setter. BuildThemesOptions replaces the list with new objects, including after
		/// an app language change.
		/// </summary>
		public List<AvailableTheme> AvailableThemes
		{
			get => this._availableThemes;
			private set => this.SetProperty(ref this._availableThemes, value);
		}

		/// <summary>
		/// The setter is public. BuildColorsOptions is the only place shown that assigns it.
		/// </summary>
		public List<AvailableColor> AvailableColors
		{
			get => this._availableColors;
			set => this.SetProperty(ref this._availableColors, value);
		}

		public AvailableColor SelectedColor
		{
			get => this._selectedColor;
			set
			{
				// The previous item is deselected before the swap, even if SetProperty later
				// reports no change. The value != null block below then selects the same item
				// again.
				if (this._selectedColor != null)
				{
					this._selectedColor.IsSelected = false;
				}

				if (this.SetProperty(ref this._selectedColor, value))
				{
					// No analytics before a baseline exists. Since the baseline is set just after
					// this check, the constructor's first assignment is never reported.
					if (this._colorAtStart != null)
					{
						ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedColor");
					}
				}

				// The first non-null colour is kept as the baseline that OnNavigatedFromCoreAsync
				// compares against. It is also why analytics is skipped for that first assignment.
				if (this._colorAtStart == null && value != null) // if it's the first setting
				{
					this._colorAtStart = value;
				}

				// This runs whether or not SetProperty reported a change, so the stored hex and
				// the IsSelected flag always end up matching the current value.
				if (value != null)
				{
					value.IsSelected = true;
					// The hex string written here is what BuildColorsOptions matches against when
					// the page is next built.
					LocalSettingsService.Instance.UI_SelectedFontColor = value.ColorHexa;
				}
			}
		}

		public AvailableTheme SelectedTheme
		{
			get => this._selectedTheme;
			set
			{
				// Same pattern as SelectedColor: deselect the old item, record a baseline on the
				// first non-null value, and always persist the light or dark flag.
				if (this._selectedTheme != null)
				{
					this._selectedTheme.IsSelected = false;
				}

				if (this.SetProperty(ref this._selectedTheme, value))
				{
					if (this._themeAtStart != null)
					{
						// As with colour, the first assignment is not reported because
						// _themeAtStart is still null at this check.
						ServiceLocatorMirovia.AnalyticsService.SendAction("settings", "SelectedTheme");
					}
				}

				// BuildThemesOptions is called again after an app language change and creates new
				// AvailableTheme objects. The baseline still points to the first instance, so the
				// reference comparison on navigation will differ afterwards.
				if (this._themeAtStart == null && value != null) // if it's the first setting
				{
					this._themeAtStart = value;
				}

				if (value != null)
				{
					value.IsSelected = true;
					// The stored flag is what BuildThemesOptions reads to choose between the first
					// and last entries.
					LocalSettingsService.Instance.UI_IsLightThemeSelected = value.IsWhiteTheme;
				}
			}
		}

		public bool IgnoreDaysHigherThan20
		{
			// This property reads and writes the setting directly, with no backing field. The
			// change event is raised by hand after stats are refreshed.
			get => LocalSettingsService.Instance.Stats_IgnoreDaysHigherThan20;
			set
			{
				// The flag is written before the refresh is raised, so recomputed stats already
				// see the new value.
				LocalSettingsService.Instance.Stats_IgnoreDaysHigherThan20 = value;
				// update ViewModels
				Mediator.RaiseStatsNeedRefresh();

				this.RaisePropertyChanged(nameof(this.IgnoreDaysHigherThan20));
			}
		}

		/// <summary>
		/// Reads and writes the setting directly. The change is raised on every assignment, even
		/// when the value is unchanged, and no analytics are sent.
		/// </summary>
		public bool Data_SetAsMarkedALongTimeAgoWhenDoingBatch
		{
			get => LocalSettingsService.Instance.Data_SetAsMarkedALongTimeAgoWhenDoingBatch;
			set
			{
				LocalSettingsService.Instance.Data_SetAsMarkedALongTimeAgoWhenDoingBatch = value;
				this.RaisePropertyChanged(nameof(this.Data_SetAsMarkedALongTimeAgoWhenDoingBatch));
			}
		}

		/// <summary>
		/// Example with two quick picks A and B: B cancels A's token and installs a new source,
		/// then waits on the lock until A releases it, and only then applies B. Any exception is
		/// recorded and not rethrown, so the caller's await completes normally. After an exception
		/// the remaining steps inside the lock are skipped, the lock is released by the using
		/// block, and minWait is not awaited.
		/// </summary>
		public async Task UpdateSelectedAppDataLanguageAsync(AvailableAppLanguage selectedIt)
		{
			// Any translation download still running from an earlier pick is cancelled, so only
			// the latest selection keeps fetching. The old source is disposed and replaced before
			// the lock is taken.
			this._translationsCts?.Cancel();
			this._translationsCts?.Dispose();
			this._translationsCts = new CancellationTokenSource();
			var token = this._translationsCts.Token;

			try
			{
				// The delay starts before the lock is awaited and is awaited after the work. The
				// whole call therefore lasts at least 1200 ms, which spaces out repeated changes
				// made quickly.
				var minWait = Task.Delay(1200); // to prevent crash on fast slide

				// The lock is static, so only one data-language update runs at a time across every
				// instance of this view model. A second call waits here, after it has already
				// cancelled the first one's token.
				using (var releaser = await _UpdateSelectedAppDataLanguageAsyncLock.LockAsync())
				{
					// set
					this.SelectedAppDataLanguage = selectedIt;
					// The setting is written before reading it back, so dataLanguage and the
					// translation sync both use the new value.
					LocalSettingsService.Instance.UI_SelectedDataLanguage = selectedIt.Value;
					var dataLanguage = LocalSettingsService.Instance.UI_SelectedDataLanguage;
					var usesSpecialsEpisodesInEpisodeLeftCount = LocalSettingsService.Instance.Data_UsesSpecialsEpisodesInEpisodeLeftCount;

					// Translations are replaced first, then the home info is rebuilt in the new
					// language. After that, existing toasts are cleared and notifications and
					// tiles are recreated from the new data.
					await SynchronisationService.StartAndOverrideTranslationsAsync(token);
					await new CreateInfoOnHomesQuery(dataLanguage, DateFormatHelper.GetFormattedValueForDate, EpisodeNumberFormatter.FormatEpisodeNumber, usesSpecialsEpisodesInEpisodeLeftCount)
									.ExecuteAsync();
					// Toasts are cleared before notifications and tiles are recreated, so no toast
					// built from the old language stays behind.
					await ServiceLocatorMirovia.NotificationsService.ClearAllToastNotificationsAsync();
					await ServiceLocatorMirovia.NotificationsService.ManageNotificationsAndTilesAsync();
					ServiceLocatorMirovia.AnalyticsService.SendAction("action", "DefaultLDataanguageChanged");
				}
				await minWait;
			}
			catch (Exception e)
			{
				ErrorManagementService.RecordExceptionForAnalytic(e, nameof(SettingsViewModel), "UpdateSelectedAppDataLanguage");
			}
			finally
			{
				// IsLoading is cleared here but never set by this method.
				this.IsLoading = false;
			}
		}

		/// <summary>
		/// IsLoading stays true from the first line until finally. No lock is taken here, unlike
		/// the data-language update. Any exception is recorded and not rethrown, which skips the
		/// remaining steps, including the reminder.
		/// </summary>
		public async Task UpdateSelectedAppLanguageAsync(AvailableAppLanguage selectedIt)
		{
			this.IsLoading = true;

			try
			{
				// Setting the value through the private setter sends analytics but does not
				// persist it. The language itself is applied by ILanguageSetterService on the next
				// line.
				this.SelectedAppLanguage = selectedIt;
				// The service is resolved on each call. The steps after it rely on the language
				// having already been switched.
				ServiceLocator.Resolve<ILanguageSetterService>().SetLanguage(selectedIt.Value);
				// These three lists carry translated labels, so they are rebuilt after the
				// language switch to pick up the new strings. Each rebuild reselects the stored
				// value.
				this.BuildSortOptions();
				this.BuildSyncTriggerOptions();
				this.BuildThemesOptions();

				// Read after SetLanguage, so the loading text comes from the translations of the
				// newly chosen language.
				this.LoadingText = Translations.Settings_Code_ChangingLanguage;

				// Shows are refreshed first. Toasts are then cleared and notifications and tiles
				// recreated, both awaited, before the reminder appears.
				Mediator.RaiseShowsNeedRefresh();
				await ServiceLocatorMirovia.NotificationsService.ClearAllToastNotificationsAsync();
				await ServiceLocatorMirovia.NotificationsService.ManageNotificationsAndTilesAsync();

				DisplayChangeOnlyVisibleOnNextRestart();
				ServiceLocatorMirovia.AnalyticsService.SendAction("action", "DefaultLanguageChanged");
			}
			catch (Exception e)
			{
				ErrorManagementService.RecordExceptionForAnalytic(e, nameof(SettingsViewModel), "UpdateSelectedAppLanguage");
			}
			finally
			{
				this.IsLoading = false;
			}
		}

		/// <summary>
		/// On leaving the page, a restart reminder is shown only when colour or theme differs from
		/// the first value set while building options. Both are compared by reference, so
		/// reselecting an equal item built in a later rebuild still counts as a change.
		/// </summary>
		protected override async Task OnNavigatedFromCoreAsync(PageNavigationMode navigationMode)
		{
			// Example: the colour is left alone while the theme goes from dark to light. The
			// second comparison differs, so the reminder is shown once, before the base navigation
			// handling runs.
			if (this._colorAtStart != this.SelectedColor || this._themeAtStart != this.SelectedTheme)
			{
				DisplayChangeOnlyVisibleOnNextRestart();
			}

			await base.OnNavigatedFromCoreAsync(navigationMode);
		}


		/// <summary>
		/// Static, so it can be called without an instance. Several setters and both language
		/// methods call it after changes that only take effect on the next launch.
		/// </summary>
		public static void DisplayChangeOnlyVisibleOnNextRestart()
		{
			// The toast task is not awaited, so callers continue straight away.
			ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Settings_Display_Code_AvailableOnNextLaunchReminder, false);
		}
	}
}
