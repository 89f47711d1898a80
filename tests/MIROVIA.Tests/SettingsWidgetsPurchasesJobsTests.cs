/*
 * Plays settings, widget, purchase, background job, analytics and backup scenarios on a Phone
 * driven by text commands, and checks the effects in StandInLog entries, screen descriptions,
 * printed widget output and LocalSettingsService. Each test signs in through the one
 * ServicesFixture of the "services" collection, so tests run one at a time against a single
 * service state and set up the remote progress they need themselves. Most checks read only the log
 * entries newer than StandInLog.LastSequence taken just before the action. Settings and the
 * purchase manager are process-wide, so tests put them back in finally blocks, clearing
 * InAppBillingTestHook and reinitialising the store.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Widget;
using MIROVIA.Core.Common;
using MIROVIA.Infra;
using MIROVIA.Device;
using MIROVIA.Common;
using MIROVIA.Droid.UI.Services;
using MIROVIA.Droid.UI.Views;
using MIROVIA.Helpers.IOC;
using Newtonsoft.Json.Linq;
using Plugin.InAppBilling;
using Xunit;

namespace MIROVIA.Tests
{
    /// <summary>Settings, widgets and background, purchases, ads and analytics, played through the phone.</summary>
    [Collection("services")]
    public class SettingsWidgetsPurchasesJobsTests
    {
        /// <summary>
        /// One instance shared by the whole collection; its sign-in and remote history outlive each
        /// test.
        /// </summary>
        private readonly ServicesFixture _services;

        /// <summary>
        /// xUnit passes in the collection's single fixture instance.
        /// </summary>
        public SettingsWidgetsPurchasesJobsTests(ServicesFixture services)
        {
            _services = services;
        }

        /// <summary>
        /// A second call inside one test stands for the app's next start: a new sign-in and a new
        /// Phone reading the settings as they are now.
        /// </summary>
        private async Task<Phone> SwitchOnAsync()
        {
            // A new authorization code and login each time, so the Phone starts signed in whatever
            // an earlier test left.
            await _services.SignInAsync();
            // Output is discarded here; the widget tests make their own StringWriter so Counter
            // and WidgetRow can read it.
            return new Phone(_services.Address, TextWriter.Null);
        }

        /// <summary>Opens the settings from the home menu on the page of that index (0 display … 3 various, 4 backup and restore).</summary>
        private static void OpenSettings(Phone phone, int page)
        {
            // Opens the settings on their first page.
            phone.Do("menu home_menu_settings");
            // Each left swipe moves the pager one page on, so page 3 takes three swipes.
            for (var i = 0; i < page; i++)
                phone.Do("swipe settings_viewPager left");
        }

        /// <summary>
        /// Only entries newer than the given sequence and of one kind, as their text: with since
        /// taken just before a tap, what earlier steps or tests logged is left out.
        /// </summary>
        private static string[] Logged(long since, string kind) => StandInLog.Since(since).Where(e => e.Kind == kind).Select(e => e.Text).ToArray();

        [Fact]
        public async Task TheBackgroundSyncFrequencyAndSwitchRescheduleTheSyncJob()
        {
            var phone = await SwitchOnAsync();
            try
            {
                // Page 3 holds the background sync controls.
                OpenSettings(phone, 3);

                var before = StandInLog.LastSequence;
                phone.Do("pick Settings_BackgroundSync_Choice_Spinner 1");
                // Choice 1 must log a job entry for #1100 repeating every 30 minutes.
                Assert.Contains(Logged(before, "job"), j => j.Contains("#1100") && j.Contains("every 00:30:00"));

                phone.Do("tap Settings_BackgroundSync_Switch");
                // Switching sync off hides the frequency choice from the screen description.
                Assert.DoesNotContain("Settings_BackgroundSync_Choice_Spinner", phone.DescribeScreen());

                // The app's next start reads the switch and cancels the job.
                before = StandInLog.LastSequence;
                await SwitchOnAsync();
                Assert.Contains("cancel all", Logged(before, "job"));
                // No schedule entry either: a cancel followed by a new schedule would otherwise
                // pass.
                Assert.DoesNotContain(Logged(before, "job"), j => j.Contains("schedule"));
            }
            finally
            {
                // LocalSettingsService.Instance outlives the test and every later start reads
                // these two values, so both go back to on and six hours.
                LocalSettingsService.Instance.BackgroundSync_IsBackgroundSyncEnabled = true;
                LocalSettingsService.Instance.BackgroundSync_Frequency = BackgroundSyncFrequency._6Hours;
            }
        }
            [Fact]
        public async Task TheNotificationDelayMovesTheUpcomingEpisodeAlarmsAndTheTestNotificationShowsTheNextEpisode()
        {
            // The sign-in comes first because WatchedElsewhereAsync posts with the token it
            // leaves.
            await _services.SignInAsync();
            // Marks episode 10040101 seen remotely, so its show has an upcoming episode the alarms
            // cover; the alarm asserted below is for its S1E3.
            await _services.WatchedElsewhereAsync("10040101");
            var phone = await SwitchOnAsync();
            try
            {
                // Page 2 holds the notification settings.
                OpenSettings(phone, 2);

                var before = StandInLog.LastSequence;
                // 60 minutes before the air time.
                phone.Do("pick settings_2_notifications_notifDelayChoice 4");
                // Only "set" entries for that episode count; cancels logged by the change are
                // ignored.
                var alarms = Logged(before, "alarm").Where(a => a.StartsWith("set") && a.Contains("Hollow Pines Rescue - S1E3")).ToArray();
                var alarm = Assert.Single(alarms);
                // With the 60-minute delay the one alarm is set for 04:00:00Z.
                Assert.Contains("04:00:00Z", alarm);

                before = StandInLog.LastSequence;
                phone.Do("tap settings_2_notifications_testNotificationButton");
                // The test notification, logged as #901, names the same upcoming episode.
                Assert.Contains(Logged(before, "notification"), n => n.StartsWith("#901 Hollow Pines Rescue - S1E3"));

                // "Do not notify me at all": no upcoming episode alarm is left.
                phone.Do("pick settings_2_notifications_notifDelayChoice 1");
                // Reads the alarms still held by the alarm manager rather than the log, since the
                // check is about what stays set.
                Assert.DoesNotContain(((AlarmManager)Application.Context.GetSystemService(Android.Content.Context.AlarmService)).StandInAlarms, a => a.Contains("Hollow Pines Rescue"));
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
            // Kept so the finally block can reset the same manager.
            var store = ServiceLocatorMirovia.InAppPurchaseManager;
            try
            {
                // The ad shows while nothing is bought.
                Assert.Contains("#ad_control", phone.DescribeScreen());
                phone.Do("tap ad_control");
                Assert.IsType<DonationView>(StandInScreen.TopActivity);
                // The screen description renders line breaks with each "\n" as " / ", so this
                // expects "PayPal" to end a line of its label.
                Assert.Contains("PayPal" + System.Environment.NewLine.Replace("\n", " / "), phone.DescribeScreen());
                // The label's "{0}" placeholder must have been filled.
                Assert.DoesNotContain("{0}", phone.DescribeScreen());

                var before = StandInLog.LastSequence;
                phone.Do("tap DonationView_RemoveAds");
                // With no purchase in the hook the buy is logged as cancelled and the remove-ads
                // flag stays false.
                Assert.Contains("purchase mirovia.removeads: cancelled", Logged(before, "billing"));
                Assert.False(store.ShouldRemoveAds);

                before = StandInLog.LastSequence;
                phone.Do("tap DonationView_PaypalButtonCard");
                Assert.Contains(Logged(before, "intent"), i => i.Contains("paypal"));

                // From here the hook answers with this product, so the same tap now grants it.
                InAppBillingTestHook.SetPurchase("mirovia.removeads");
                phone.Do("tap DonationView_RemoveAds");
                Assert.True(store.ShouldRemoveAds);
                phone.Do("back");
                Assert.IsType<HomeView>(StandInScreen.TopActivity);
                // Back on the home, the ad control is gone.
                Assert.DoesNotContain("#ad_control", phone.DescribeScreen());
            }
            finally
            {
                InAppBillingTestHook.Clear();
                // ReInit then EnsureInitAsync makes the shared manager read the cleared hook
                // again, so later tests see no purchase.
                store.ReInit();
                await store.EnsureInitAsync();
            }
        }

        [Fact]
        public async Task APurchaseTheStoreHoldsIsRestoredAtTheNextStart()
        {
            var store = ServiceLocatorMirovia.InAppPurchaseManager;
            try
            {
                InAppBillingTestHook.Clear();
                store.ReInit();
                // A manager initialised with nothing bought: the calendar flag starts false.
                await store.EnsureInitAsync();
                Assert.False(store.ShouldLetYouSyncCalendar);

                // Bought before (another device, a reinstall): the stored flag knows nothing of it.
                InAppBillingTestHook.SetPurchase("mirovia.calendarsync");
                // A new process: its manager starts from the stored flags.
                ServiceLocatorMirovia.RegisterSingleton<IInAppPurchaseManager>(new AndroidInAppPurchaseManager());
                // The new manager registered above is the one this start uses.
                await SwitchOnAsync();
                // The restore runs asynchronously, so the flag is polled for up to WaitForAsync's
                // 30 seconds.
                await ServicesFixture.WaitForAsync(() => ServiceLocatorMirovia.InAppPurchaseManager.ShouldLetYouSyncCalendar);
            }
            finally
            {
                InAppBillingTestHook.Clear();
                // Reads the locator again because the singleton was replaced; resetting the old
                // captured manager would leave the new one holding the purchase.
                store = ServiceLocatorMirovia.InAppPurchaseManager;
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
                // Page 1 holds the theme choice.
                OpenSettings(phone, 1);
                phone.Do("pick SettingthemeSpinner 2");
                // Matched across every dialog entry of the log, ignoring case, against the UI
                // customization header in the current language.
                Assert.Contains("dialog: " + Translations("Settings_MainUiCustomizationHeader_Header"), string.Join("\n", StandInLog.Entries.Where(e => e.Kind == "dialog").Select(e => e.ToString())), System.StringComparison.OrdinalIgnoreCase);
                // The refused choice is not applied.
                Assert.False(LocalSettingsService.Instance.UI_IsLightThemeSelected);
                // android:button2 is the dialog's negative button.
                phone.Do("tap android:button2");
                phone.Do("back");

                // The hook now holds the customization, so the donation page tap buys it.
                InAppBillingTestHook.SetPurchase("mirovia.uicustomize");
                phone.Do("menu home_menu_donation");
                phone.Do("tap DonationView_UICustomization");
                phone.Do("back");

                OpenSettings(phone, 1);
                phone.Do("pick SettingthemeSpinner 2");
                // The same choice is applied now, and the screen stays on the settings.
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
                // Switching the opt-out on sets the telemetry flag at once.
                phone.Do("tap Settings_Analytics_DisableAnalytics_Switch");
                Assert.True(LocalSettingsService.Instance.Analytics_DisableTelemetry);

                before = StandInLog.LastSequence;
                phone.Do("back");
                phone.Do("menu home_menu_donation");
                phone.Do("back");
                // Leaving the settings and opening the donation page logs no analytics entry while
                // opted out.
                Assert.Empty(Logged(before, "analytics"));

                OpenSettings(phone, 3);
                // Switching back on; the same navigation must now log analytics, showing the empty
                // result above came from the setting.
                phone.Do("tap Settings_Analytics_DisableAnalytics_Switch");
                before = StandInLog.LastSequence;
                phone.Do("back");
                phone.Do("menu home_menu_donation");
                Assert.NotEmpty(Logged(before, "analytics"));
            }
            finally
            {
                // Telemetry back on for later tests.
                LocalSettingsService.Instance.Analytics_DisableTelemetry = false;
            }
        }

        [Fact]
        public async Task TheCalendarMirrorIsGatedThenBoughtFillsTheDeviceCalendarAndTheSwitchEmptiesIt()
        {
            await _services.SignInAsync();
            // As in the notification test: the show with S1E3 upcoming gives the calendar an event
            // to insert.
            await _services.WatchedElsewhereAsync("10040101");
            var phone = await SwitchOnAsync();
            var store = ServiceLocatorMirovia.InAppPurchaseManager;
            try
            {
                OpenSettings(phone, 3);
                var before = StandInLog.LastSequence;
                phone.Do("tap Settings_SynchroSync_Switch");
                // Without the purchase the switch only raises a dialog.
                Assert.NotEmpty(Logged(before, "dialog"));
                var screen = phone.DescribeScreen();
                // The refusal leaves the calendar switch unchecked.
                Assert.Contains("#Settings_SynchroSync_Switch [ ]", screen);
                // The refusal unchecks the calendar switch, not another one of the page.
                Assert.Contains("#Settings_LockRotation_Switch " + (LocalSettingsService.Instance.Settings_Display_LockRotation ? "[x]" : "[ ]"), screen);
                // Nothing was written to the device calendar.
                Assert.Empty(Logged(before, "content"));
                phone.Do("tap android:button2");
                phone.Do("tap android:button2");
                phone.Do("back");

                InAppBillingTestHook.SetPurchase("mirovia.calendarsync");
                phone.Do("menu home_menu_donation");
                // The calendar purchase is granted from the donation page.
                phone.Do("tap DonationView_CalendarSync");
                before = StandInLog.LastSequence;
                // android:button1 is the positive button; confirming fills the device calendar
                // with an event for S1E3.
                phone.Do("tap android:button1");
                Assert.Contains(Logged(before, "content"), c => c.StartsWith("insert content://com.android.calendar/events") && c.Contains("title=Hollow Pines Rescue - S1E3"));
                phone.Do("back");

                OpenSettings(phone, 3);
                // The settings now show the calendar mirror on.
                Assert.Contains("#Settings_SynchroSync_Switch [x]", phone.DescribeScreen());
                before = StandInLog.LastSequence;
                phone.Do("tap Settings_SynchroSync_Switch");
                // Switching it off deletes the inserted events and clears the setting.
                Assert.Contains(Logged(before, "content"), c => c.StartsWith("delete content://com.android.calendar/events/"));
                Assert.False(LocalSettingsService.Instance.Calendar_SyncEnabled);
            }
            finally
            {
                // Calendar mirror off and purchase cleared, so later tests start unpaid.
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
            // Show 1003 ends with exactly its first two episodes watched, whatever earlier tests
            // did, so the home lists S1E3 as next.
            await _services.OnlyWatchedElsewhereAsync("1003", "10030101", "10030102");
            var phone = await SwitchOnAsync();
            try
            {
                OpenSettings(phone, 0);
                phone.Do("pick settings_epFormattingSpinner 2");
                phone.Do("pick settings_translationDataSpinner 2");
                phone.Do("pick settings_startupPage_Spinner 2");
                var before = StandInLog.LastSequence;
                // The app language, unlike the other three, only applies at the next launch, so a
                // reminder toast is expected.
                phone.Do("pick settings_translationSpinner 3");
                Assert.Contains(Translations("Settings_Display_Code_AvailableOnNextLaunchReminder"), string.Join("\n", Logged(before, "toast")));
                phone.Do("back");

                // The home reads the episode format, and the translations were synchronised again in the data language.
                var home = phone.DescribeScreen();
                // The show title comes through in the data language chosen above.
                Assert.Contains("\"Le Parlement des cuisines\"", home);
                // The episode format choice gives the lower-case "s1e3" form.
                Assert.Contains("\"s1e3 / ", home);

                // The next start opens on the calendar tab, in the app language chosen.
                phone = await SwitchOnAsync();
                // The home pager found by its resource id on the restarted Phone's top activity.
                var pager = StandInScreen.TopActivity.FindViewById<AndroidX.ViewPager.Widget.ViewPager>(ResourceRegistry.GetId("id", "home_viewPager"));
                // My shows, my movies, then the calendar.
                Assert.Equal(2, pager.CurrentItem);
                // The restart applied the app language chosen.
                Assert.Equal("fr", System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
            }
            finally
            {
                // Back to the first choices, through the same page, so the cache is in English again.
                OpenSettings(phone, 0);
                // phone is the restarted Phone here, so the reset runs on the second start's
                // screens.
                phone.Do("pick settings_translationSpinner 1");
                phone.Do("pick settings_epFormattingSpinner 1");
                phone.Do("pick settings_translationDataSpinner 1");
                phone.Do("pick settings_startupPage_Spinner 1");
                phone.Do("back");
            }
        }

        [Fact]
        public async Task TheLauncherWidgetCountsTheShowsToStartOnceTheSettingSaysSo()
        {
            await _services.SignInAsync();
            await _services.OnlyWatchedElsewhereAsync("1003", "10030101", "10030102");
            // Show 1001 on the watchlist gives the counter a show to start.
            await _services.ElsewhereAsync("watchlist", "{\"shows\":[{\"ids\":{\"trakt\":1001}}]}");
            var output = new StringWriter();
            // Its own writer, read by Counter after each widget command.
            var phone = new Phone(_services.Address, output);
            try
            {
                phone.Do("widget LauncherWithCounter");
                // The count before the setting changes.
                var without = Counter(output);

                OpenSettings(phone, 3);
                phone.Do("tap Settings_Various_WidgetIncludeShowsToStart_Switch");
                Assert.True(LocalSettingsService.Instance.IsWidgetCounterIncludingShowsToStart);
                phone.Do("back");
                phone.Do("widget LauncherWithCounter");
                // Strictly more: the show to start now adds to the count.
                Assert.True(Counter(output) > without);
            }
            finally
            {
                // The counter setting goes back off for later tests.
                LocalSettingsService.Instance.IsWidgetCounterIncludingShowsToStart = false;
            }
        }

        /// <summary>The counter the launcher widget printed last.</summary>
        private static int Counter(StringWriter output)
        {
            // Holds everything the Phone printed so far; earlier widget prints are still in it.
            var text = output.ToString();
            // Starts at the last widget header, so the newest print wins; with no header
            // LastIndexOf gives -1 and Substring throws.
            var widget = text.Substring(text.LastIndexOf("== widget LauncherWithCounterWidgetProvider"));
            // First line of that print naming the counter view.
            var line = widget.Split('\n').First(l => l.Contains("#counterTextView"));
            // The number sits in the first pair of double quotes: a line such as #counterTextView
            // "3" splits into "#counterTextView ", "3", "" and item 1 parses to 3.
            return int.Parse(line.Split('"')[1]);
        }

        /// <summary>
        /// ResourceManager.GetString uses the current UI culture, so after a language change this
        /// returns the new language's text.
        /// </summary>
        private static string Translations(string key) => MIROVIA.i18n.Translations.ResourceManager.GetString(key);

        [Fact]
        public async Task TheNextEpisodeWidgetListsMyShowWithItsNextEpisodeAndATapOnItsRowMarksItSeen()
        {
            await _services.SignInAsync();
            await _services.OnlyWatchedElsewhereAsync("1003", "10030101", "10030102");
            var output = new StringWriter();
            var phone = new Phone(_services.Address, output);
            // Waits for a synchronisation so the widget reads the reset progress.
            ServicesFixture.Synchronised(phone);
            phone.Do("widget NextEpisode");

            // The row is found by the show name; its text must show S1E3 next.
            var row = WidgetRow(output, "Kitchen Parliament");
            Assert.Contains("S1E3", row.Text);
            // Reads the service's history under its Sync lock, looking for item 10030103.
            bool Seen() { lock (_services.State.Sync) return _services.State.Me.History.Any(h => h.ItemId == 10030103); }
            Assert.False(Seen());
            phone.Do("tap widget " + row.Number);
            // The mark reaches the services asynchronously, so it is polled.
            await ServicesFixture.WaitForAsync(Seen);
        }

        [Fact]
        public async Task TheUpcomingEpisodesWidgetListsTheComingEpisodeOfMyShowAndATapOpensTheHome()
        {
            await _services.SignInAsync();
            await _services.OnlyWatchedElsewhereAsync("1004", "10040101");
            var output = new StringWriter();
            var phone = new Phone(_services.Address, output);
            ServicesFixture.Synchronised(phone);
            phone.Do("widget IncomingEpisode");

            // The row is found by the episode title and must name its show.
            var row = WidgetRow(output, "S1E3: Whiteout");
            Assert.Contains("Hollow Pines Rescue", row.Text);
            phone.Do("tap widget " + row.Number);
            // The home the tap opens goes on to the episode on its show's page.
            var home = StandInScreen.Activities.OfType<HomeView>().Last();
            // The extra under the show id key carries the episode id 10040103.
            Assert.Equal("10040103", home.Intent.GetStringExtra("OPEN_INTENT_SHOWID_KEY"));
            Assert.IsType<ShowDetailsView>(StandInScreen.TopActivity);
            Assert.Contains("#episodeDetails_card_episode_name \"S1E3 - Whiteout\"", phone.DescribeScreen());
            phone.Do("back");
        }


        /// <summary>The number and text of the row of the widget printed last that holds the given text.</summary>
        private static (int Number, string Text) WidgetRow(StringWriter output, string text)
        {
            // A leading "\n" lets the first print split on "\n==" like the others; the last block
            // starting " widget " is the newest widget print.
            var widget = ("\n" + output).Split("\n==").Last(w => w.StartsWith(" widget "));
            // Skip(1) drops the widget header before the first row.
            var rows = widget.Split("  row ").Skip(1);
            // A row such as "  row 2 Kitchen Parliament S1E3" gives Number 2 and its text; Single
            // throws unless exactly one row holds the text.
            return rows.Select(r => (int.Parse(r.Split(' ')[0]), r)).Single(r => r.r.Contains(text));
        }

        /// <summary>The user taps the button; the share chooser it records holds a SEND of a file of this app: that file.</summary>
        private static (Android.Net.Uri Uri, string Path) TapAndGetSharedFile(Phone phone, string buttonId, string extension)
        {
            var before = StandInLog.LastSequence;
            phone.Do("tap " + buttonId);
            // The tap must log exactly one intent entry, the chooser.
            var chooser = Assert.Single(StandInLog.Since(before).Where(e => e.Kind == "intent").Select(e => e.Source).OfType<Intent>());
            Assert.Equal("android.intent.action.CHOOSER", chooser.Action);
            var send = Assert.IsType<Intent>(chooser.GetParcelableExtra("android.intent.extra.INTENT"));
            Assert.Equal(Intent.ActionSend, send.Action);
            // The SEND must grant read access to its content uri, or the receiving app could not
            // open the file.
            Assert.True((send.Flags & ActivityFlags.GrantReadUriPermission) != 0);
            var uri = Assert.IsAssignableFrom<Android.Net.Uri>(send.GetParcelableExtra(Intent.ExtraStream));
            // The uri names the app's file provider authority.
            Assert.StartsWith("content://com.lorvavex.mirovia.fileprovider/", uri.ToString());
            Assert.EndsWith(extension, uri.ToString());
            // The file on disk is rebuilt from the cache folder's "backups" and the uri's last
            // segment, so the uri's file name must match the saved file.
            var path = Path.Combine(Application.Context.CacheDir.AbsolutePath, "backups", uri.ToString().Split('/').Last());
            Assert.True(File.Exists(path), path);
            return (uri, path);
        }

        private static string Gunzip(string path)
        {
            using var file = File.OpenRead(path);
            using var unzipped = new GZipStream(file, CompressionMode.Decompress);
            // Latin1 maps each byte to one character, so binary database content survives and its
            // header can be compared as text.
            using var text = new StreamReader(unzipped, Encoding.Latin1);
            return text.ReadToEnd();
        }

        [Fact]
        public async Task TheBackupPageExportsTheSettingsAndTheDatabaseAsFilesSharedThroughTheChooser()
        {
            var phone = await SwitchOnAsync();
            OpenSettings(phone, 4);
            var screen = phone.DescribeScreen();
            foreach (var key in new[] { "Settings_ExportHeaderText", "Settings_Various_ExportSettings", "Settings_Various_ExportDatabase", "Settings_RestoreSettingsButtonTitle" })
                Assert.Contains("\"" + Translations(key).ToUpperInvariant() + "\"", screen);

            var settings = TapAndGetSharedFile(phone, "Settings_Backup_ExportSettingsButton", ".tvstsettings");
            // The settings export is gzip-compressed JSON holding the settings by name.
            var json = JObject.Parse(Gunzip(settings.Path));
            Assert.Equal(LocalSettingsService.Instance.HideRatingsOfNotYetRatedItems, (bool)json["HideRatingsOfNotYetRatedItems"]);
            Assert.Equal(LocalSettingsService.Instance.JustwatchSelectedCountry, (string)json["JustwatchSelectedCountry"]);

            var database = TapAndGetSharedFile(phone, "Settings_Backup_ExportDatabaseButton", ".tvstbackup");
            // The database export decompresses to a file starting with the SQLite header text.
            Assert.StartsWith("SQLite format 3", Gunzip(database.Path));
        }

        [Fact]
        public async Task TheSettingsComeBackFromTheChosenBackupFileButNotTheUnpaidCalendarSync()
        {
            var phone = await SwitchOnAsync();
            var settings = LocalSettingsService.Instance;
            // The original value, for the comparison after the restore and for the finally block.
            var hideRatings = settings.HideRatingsOfNotYetRatedItems;
            try
            {
                settings.Calendar_SyncEnabled = true;
                OpenSettings(phone, 4);
                var backup = TapAndGetSharedFile(phone, "Settings_Backup_ExportSettingsButton", ".tvstsettings");
                // The export carries the calendar setting as on.
                Assert.True((bool)JObject.Parse(Gunzip(backup.Path))["Calendar_SyncEnabled"]);
                // Turned off after the export, so only the restore could turn it on again.
                settings.Calendar_SyncEnabled = false;
                phone.Do("swipe settings_viewPager right");
                phone.Do("tap Settings_Various_HideRatingsForNotYetRatedItem_Switch");
                // Toggled on page 3 so the current value differs from the backup.
                Assert.Equal(!hideRatings, settings.HideRatingsOfNotYetRatedItems);

                // The restore asks for a file; the user picks the exported one.
                phone.Do("swipe settings_viewPager left");
                var before = StandInLog.LastSequence;
                phone.Do("tap Settings_Backup_RestoreSettingsButton");
                // The restore button opens a chooser waiting for a result, whose inner intent asks
                // for content.
                var chooser = Assert.Single(StandInScreen.WaitingForResult);
                Assert.Equal(Intent.ActionGetContent, Assert.IsType<Intent>(chooser.GetParcelableExtra("android.intent.extra.INTENT")).Action);
                // Answers that chooser with the uri of the file exported above.
                phone.Do("choose " + backup.Uri);

                // The restore is asynchronous; the toggled setting coming back marks its end.
                await ServicesFixture.WaitForAsync(() => settings.HideRatingsOfNotYetRatedItems == hideRatings);
                // Without the calendar purchase that setting is not restored.
                Assert.False(settings.Calendar_SyncEnabled);
                // Compares only the toast text before the first line break of the restore message.
                Assert.Contains(Logged(before, "toast"), t => t.StartsWith(Translations("Restore_CompleteToast").Split('\n')[0]));
            }
            finally
            {
                // Both settings back as before the test, whatever the restore did.
                settings.HideRatingsOfNotYetRatedItems = hideRatings;
                settings.Calendar_SyncEnabled = false;
            }
        }
    }
}
