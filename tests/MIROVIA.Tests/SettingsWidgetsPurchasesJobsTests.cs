using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.Res;
using Android.Widget;
using MIROVIA.Core.Common;
using MIROVIA.Infra;
using MIROVIA.Device;
using MIROVIA.Droid.UI.Views;
using MIROVIA.Helpers.IOC;
using Plugin.InAppBilling;
using Xunit;

namespace MIROVIA.Tests
{
    /// <summary>Settings, widgets and background, purchases, ads and analytics, played through the phone.</summary>
    [Collection("services")]
    public class SettingsWidgetsPurchasesJobsTests
    {
        private readonly ServicesFixture _services;

        public SettingsWidgetsPurchasesJobsTests(ServicesFixture services)
        {
            _services = services;
        }

        private async Task<Phone> SwitchOnAsync()
        {
            await _services.SignInAsync();
            return new Phone(_services.Address, TextWriter.Null);
        }

        /// <summary>Opens the settings from the home menu on the page of that index (0 display … 3 various).</summary>
        private static void OpenSettings(Phone phone, int page)
        {
            phone.Do("menu home_menu_settings");
            for (var i = 0; i < page; i++)
                phone.Do("swipe settings_viewPager left");
        }

        /// <summary>The user picks the item at that position in the spinner's list.</summary>
        private static void Pick(Phone phone, string spinnerId, int position)
        {
            StandInScreen.TopActivity.FindViewById<AdapterView>(ResourceRegistry.GetId("id", spinnerId)).SetSelection(position);
            phone.Do("screen");
        }

        private static string[] Logged(long since, string kind) => StandInLog.Since(since).Where(e => e.Kind == kind).Select(e => e.Text).ToArray();

        [Fact]
        public async Task TheBackgroundSyncFrequencyAndSwitchRescheduleTheSyncJob()
        {
            var phone = await SwitchOnAsync();
            try
            {
                OpenSettings(phone, 3);

                var before = StandInLog.LastSequence;
                Pick(phone, "Settings_BackgroundSync_Choice_Spinner", 0);
                Assert.Contains(Logged(before, "job"), j => j.Contains("#1100") && j.Contains("every 00:30:00"));

                phone.Do("tap Settings_BackgroundSync_Switch");
                Assert.DoesNotContain("Settings_BackgroundSync_Choice_Spinner", phone.DescribeScreen());

                // The app's next start reads the switch and cancels the job.
                before = StandInLog.LastSequence;
                await SwitchOnAsync();
                Assert.Contains("cancel all", Logged(before, "job"));
                Assert.DoesNotContain(Logged(before, "job"), j => j.Contains("schedule"));
            }
            finally
            {
                LocalSettingsService.Instance.BackgroundSync_IsBackgroundSyncEnabled = true;
                LocalSettingsService.Instance.BackgroundSync_Frequency = BackgroundSyncFrequency._6Hours;
            }
        }
            [Fact]
        public async Task TheNotificationDelayMovesTheUpcomingEpisodeAlarmsAndTheTestNotificationShowsTheNextEpisode()
        {
            await _services.SignInAsync();
            await _services.WatchedElsewhereAsync("10040101");
            var phone = await SwitchOnAsync();
            try
            {
                OpenSettings(phone, 2);

                var before = StandInLog.LastSequence;
                // 60 minutes before the air time.
                Pick(phone, "settings_2_notifications_notifDelayChoice", 3);
                var alarms = Logged(before, "alarm").Where(a => a.StartsWith("set") && a.Contains("Hollow Pines Rescue - S1E3")).ToArray();
                var alarm = Assert.Single(alarms);
                Assert.Contains("04:00:00Z", alarm);

                before = StandInLog.LastSequence;
                phone.Do("tap settings_2_notifications_testNotificationButton");
                Assert.Contains(Logged(before, "notification"), n => n.StartsWith("#901 Hollow Pines Rescue - S1E3"));
            }
            finally
            {
                LocalSettingsService.Instance.LiveTile_NotificationDelay = NotificationDelay.None;
            }
        }

        [Fact]
        public async Task AnAdOpensTheDonationPageWhereAnUnpaidBuyIsNotGrantedAndABoughtRemoveAdsHidesTheAds()
        {
            var phone = await SwitchOnAsync();
            var store = ServiceLocatorMirovia.InAppPurchaseManager;
            try
            {
                Assert.Contains("#ad_control", phone.DescribeScreen());
                phone.Do("tap ad_control");
                Assert.IsType<DonationView>(StandInScreen.TopActivity);
                Assert.Contains("PayPal" + System.Environment.NewLine.Replace("\n", " / "), phone.DescribeScreen());
                Assert.DoesNotContain("{0}", phone.DescribeScreen());

                var before = StandInLog.LastSequence;
                phone.Do("tap DonationView_RemoveAds");
                Assert.Contains("purchase mirovia.removeads: cancelled", Logged(before, "billing"));
                Assert.False(store.ShouldRemoveAds);

                before = StandInLog.LastSequence;
                phone.Do("tap DonationView_PaypalButtonCard");
                Assert.Contains(Logged(before, "intent"), i => i.Contains("paypal"));

                InAppBillingTestHook.SetPurchase("mirovia.removeads");
                phone.Do("tap DonationView_RemoveAds");
                Assert.True(store.ShouldRemoveAds);
                phone.Do("back");
                Assert.IsType<HomeView>(StandInScreen.TopActivity);
                Assert.DoesNotContain("#ad_control", phone.DescribeScreen());
            }
            finally
            {
                InAppBillingTestHook.Clear();
                store.ReInit();
                await store.EnsureInitAsync();
            }
        }

        [Fact]
        public async Task TheLookIsGatedUntilTheUiCustomizationIsBoughtThenTheThemeIsApplied()
        {
            var phone = await SwitchOnAsync();
            var store = ServiceLocatorMirovia.InAppPurchaseManager;
            try
            {
                OpenSettings(phone, 1);
                Pick(phone, "SettingthemeSpinner", 1);
                Assert.Contains("dialog: " + Translations("Settings_MainUiCustomizationHeader_Header"), string.Join("\n", StandInLog.Entries.Where(e => e.Kind == "dialog").Select(e => e.ToString())), System.StringComparison.OrdinalIgnoreCase);
                Assert.False(LocalSettingsService.Instance.UI_IsLightThemeSelected);
                phone.Do("tap android:button2");
                phone.Do("back");

                InAppBillingTestHook.SetPurchase("mirovia.uicustomize");
                phone.Do("menu home_menu_donation");
                phone.Do("tap DonationView_UICustomization");
                phone.Do("back");

                OpenSettings(phone, 1);
                Pick(phone, "SettingthemeSpinner", 1);
                Assert.True(LocalSettingsService.Instance.UI_IsLightThemeSelected);
                Assert.IsType<SettingsView>(StandInScreen.TopActivity);
            }
            finally
            {
                LocalSettingsService.Instance.UI_IsLightThemeSelected = false;
                InAppBillingTestHook.Clear();
                store.ReInit();
                await store.EnsureInitAsync();
            }
        }

        [Fact]
        public async Task WithTheTelemetryOptOutNothingIsSent()
        {
            var phone = await SwitchOnAsync();
            try
            {
                OpenSettings(phone, 3);
                var before = StandInLog.LastSequence;
                phone.Do("tap Settings_Analytics_DisableAnalytics_Switch");
                Assert.True(LocalSettingsService.Instance.Analytics_DisableTelemetry);

                before = StandInLog.LastSequence;
                phone.Do("back");
                phone.Do("menu home_menu_donation");
                phone.Do("back");
                Assert.Empty(Logged(before, "analytics"));

                OpenSettings(phone, 3);
                phone.Do("tap Settings_Analytics_DisableAnalytics_Switch");
                before = StandInLog.LastSequence;
                phone.Do("back");
                phone.Do("menu home_menu_donation");
                Assert.NotEmpty(Logged(before, "analytics"));
            }
            finally
            {
                LocalSettingsService.Instance.Analytics_DisableTelemetry = false;
            }
        }

        [Fact]
        public async Task TheCalendarMirrorIsGatedThenBoughtFillsTheDeviceCalendarAndTheSwitchEmptiesIt()
        {
            await _services.SignInAsync();
            await _services.WatchedElsewhereAsync("10040101");
            var phone = await SwitchOnAsync();
            var store = ServiceLocatorMirovia.InAppPurchaseManager;
            try
            {
                OpenSettings(phone, 3);
                var before = StandInLog.LastSequence;
                phone.Do("tap Settings_SynchroSync_Switch");
                Assert.NotEmpty(Logged(before, "dialog"));
                var screen = phone.DescribeScreen();
                Assert.Contains("#Settings_SynchroSync_Switch [ ]", screen);
                // The refusal unchecks the calendar switch, not another one of the page.
                Assert.Contains("#Settings_LockRotation_Switch " + (LocalSettingsService.Instance.Settings_Display_LockRotation ? "[x]" : "[ ]"), screen);
                Assert.Empty(Logged(before, "content"));
                phone.Do("tap android:button2");
                phone.Do("tap android:button2");
                phone.Do("back");

                InAppBillingTestHook.SetPurchase("mirovia.calendarsync");
                phone.Do("menu home_menu_donation");
                phone.Do("tap DonationView_CalendarSync");
                before = StandInLog.LastSequence;
                phone.Do("tap android:button1");
                Assert.Contains(Logged(before, "content"), c => c.StartsWith("insert content://com.android.calendar/events") && c.Contains("title=Hollow Pines Rescue - S1E3"));
                phone.Do("back");

                OpenSettings(phone, 3);
                Assert.Contains("#Settings_SynchroSync_Switch [x]", phone.DescribeScreen());
                before = StandInLog.LastSequence;
                phone.Do("tap Settings_SynchroSync_Switch");
                Assert.Contains(Logged(before, "content"), c => c.StartsWith("delete content://com.android.calendar/events/"));
                Assert.False(LocalSettingsService.Instance.Calendar_SyncEnabled);
            }
            finally
            {
                LocalSettingsService.Instance.Calendar_SyncEnabled = false;
                InAppBillingTestHook.Clear();
                store.ReInit();
                await store.EnsureInitAsync();
            }
        }

        [Fact]
        public async Task DisplayAndLanguageSettingsAreReadByTheHomeAndByTheNextStart()
        {
            await _services.SignInAsync();
            await _services.OnlyWatchedElsewhereAsync("1003", "10030101", "10030102");
            var phone = await SwitchOnAsync();
            try
            {
                OpenSettings(phone, 0);
                Pick(phone, "settings_epFormattingSpinner", 1);
                Pick(phone, "settings_translationDataSpinner", 1);
                Pick(phone, "settings_startupPage_Spinner", 1);
                var before = StandInLog.LastSequence;
                Pick(phone, "settings_translationSpinner", 2);
                Assert.Contains(Translations("Settings_Display_Code_AvailableOnNextLaunchReminder"), string.Join("\n", Logged(before, "toast")));
                phone.Do("back");

                // The home reads the episode format, and the translations were synchronised again in the data language.
                var home = phone.DescribeScreen();
                Assert.Contains("\"Le Parlement des cuisines\"", home);
                Assert.Contains("\"s1e3 / ", home);

                // The next start opens on the calendar tab, in the app language chosen.
                phone = await SwitchOnAsync();
                var pager = StandInScreen.TopActivity.FindViewById<AndroidX.ViewPager.Widget.ViewPager>(ResourceRegistry.GetId("id", "home_viewPager"));
                // My shows, my movies, then the calendar.
                Assert.Equal(2, pager.CurrentItem);
                Assert.Equal("fr", System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
            }
            finally
            {
                // Back to the first choices, through the same page, so the cache is in English again.
                OpenSettings(phone, 0);
                Pick(phone, "settings_translationSpinner", 0);
                Pick(phone, "settings_epFormattingSpinner", 0);
                Pick(phone, "settings_translationDataSpinner", 0);
                Pick(phone, "settings_startupPage_Spinner", 0);
                phone.Do("back");
            }
        }

        [Fact]
        public async Task TheLauncherWidgetCountsTheShowsToStartOnceTheSettingSaysSo()
        {
            await _services.SignInAsync();
            await _services.OnlyWatchedElsewhereAsync("1003", "10030101", "10030102");
            await _services.ElsewhereAsync("watchlist", "{\"shows\":[{\"ids\":{\"trakt\":1001}}]}");
            var output = new StringWriter();
            var phone = new Phone(_services.Address, output);
            try
            {
                phone.Do("widget LauncherWithCounter");
                var without = Counter(output);

                OpenSettings(phone, 3);
                phone.Do("tap Settings_Various_WidgetIncludeShowsToStart_Switch");
                Assert.True(LocalSettingsService.Instance.IsWidgetCounterIncludingShowsToStart);
                phone.Do("back");
                phone.Do("widget LauncherWithCounter");
                Assert.True(Counter(output) > without);
            }
            finally
            {
                LocalSettingsService.Instance.IsWidgetCounterIncludingShowsToStart = false;
            }
        }

        /// <summary>The counter the launcher widget printed last.</summary>
        private static int Counter(StringWriter output)
        {
            var text = output.ToString();
            var widget = text.Substring(text.LastIndexOf("== widget LauncherWithCounterWidgetProvider"));
            var line = widget.Split('\n').First(l => l.Contains("#counterTextView"));
            return int.Parse(line.Split('"')[1]);
        }

        private static string Translations(string key) => MIROVIA.i18n.Translations.ResourceManager.GetString(key);
    }
}
