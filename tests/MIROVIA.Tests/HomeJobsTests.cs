/*
 * Drives a simulated phone through the home screen against the stub services shared by the
 * "services" collection. A test signs in, seeds the stub's history, watchlist or collection
 * through the Elsewhere helpers, then starts a fresh Phone and waits for its sync before sending
 * text commands such as "tap", "swipe" and "menu". Most checks read the flattened screen text from
 * DescribeScreen and compare the positions of titles to prove an order. Others read the stub's
 * recorded state under its Sync lock, or the log entries printed since a saved sequence number,
 * such as intents.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Device;
using MIROVIA.Droid.UI.Views;
using Xunit;

namespace MIROVIA.Tests
{
    /// <summary>The home's jobs (my shows, quick mark as seen, calendar, my movies, sync) played on the phone against stubs/Services.</summary>
    [Collection("services")]
    public class HomeJobsTests
    {
        /// <summary>
        /// The collection fixture is one instance for every class in the "services" collection, so
        /// state changed through it here is what the other test classes see next.
        /// </summary>
        private readonly ServicesFixture _services;

        public HomeJobsTests(ServicesFixture services)
        {
            _services = services;
        }

        /// <summary>
        /// Each call boots a new Phone against the stub address with its printed output discarded;
        /// calling it a second time, as the rate-me test does, plays a fresh app start.
        /// </summary>
        private Phone SwitchOn() => new Phone(_services.Address, TextWriter.Null);


        /// <summary>
        /// Ordinal search keeps position comparisons independent of culture; a title not on the
        /// screen gives -1.
        /// </summary>
        private static int IndexOf(string screen, string text) => screen.IndexOf(text, StringComparison.Ordinal);

        /// <summary>"ID#N": the view with that id whose text holds the given one, as the phone counts them.</summary>
        private static string Nth(Phone phone, string id, string text)
        {
            // Trimming and then appending a space lets an id at the very end of a line match the
            // same "#id " pattern as an id followed by its text, while the trailing space keeps a
            // longer id that merely starts with this one from matching.
            var lines = phone.DescribeScreen().Split('\n').Where(l => (l.TrimEnd() + " ").Contains("#" + id + " ")).ToList();
            var index = lines.FindIndex(l => l.Contains(text));
            Assert.True(index >= 0, text + " is not on the screen");
            // The phone counts matching views from 1, so the third line holding this id becomes
            // "id#3".
            return id + "#" + (index + 1);
        }

        [Fact]
        public async Task MyShowsAreGroupedByProgressAGroupCollapsesAndAShowOpens()
        {
            await _services.SignInAsync();
            await _services.OnlyWatchedElsewhereAsync("1004", "10040101");
            var phone = SwitchOn();
            // Waits for the start-up sync, so the first show is on the home before the second is
            // seeded.
            ServicesFixture.Synchronised(phone);
            // A second show watched elsewhere reaches the home by a pull to refresh.
            await _services.OnlyWatchedElsewhereAsync("1003", "10030101", "10030102");
            phone.Do("swipe myShowsFragment_SwipeRefreshLayout down");
            // The pull to refresh starts a sync; waiting for it keeps the following screen reads
            // from racing that sync.
            ServicesFixture.Synchronised(phone);

            var screen = phone.DescribeScreen();
            // The running show with an episode left comes in the first group, the ended one in the group of finished shows.
            Assert.Contains("Running show", screen);
            Assert.True(IndexOf(screen, "Running show") < IndexOf(screen, "Hollow Pines Rescue"));
            Assert.True(IndexOf(screen, "Hollow Pines Rescue") < IndexOf(screen, "Finished show"));
            Assert.True(IndexOf(screen, "Finished show") < IndexOf(screen, "Kitchen Parliament"));
            Assert.Contains("S1E3 / ", screen);

            // The first group folds away and opens again.
            phone.Do("tap TextView_HomeShowsHeader");
            // Folding the first group hides its show while the finished group below stays listed.
            screen = phone.DescribeScreen();
            Assert.DoesNotContain("Hollow Pines Rescue", screen);
            Assert.Contains("Kitchen Parliament", screen);
            phone.Do("tap TextView_HomeShowsHeader");
            Assert.Contains("Hollow Pines Rescue", phone.DescribeScreen());

            // Nth finds the card's position among the name views, so the tap hits that title
            // whatever order the groups give.
            phone.Do("tap " + Nth(phone, "ShowPageDetailsRelatedShowCardView_NameTextView", "Hollow Pines Rescue"));
            // Assert.IsType both checks and casts the top activity, which gives access to its view
            // model.
            var show = Assert.IsType<ShowDetailsView>(StandInScreen.TopActivity);
            Assert.Equal("Hollow Pines Rescue", show.ViewModel.ShowInfo.Title);
        }

        [Fact]
        public async Task ASwipedShowHasItsNextEpisodeMarkedSeenOnTrakt()
        {
            await _services.SignInAsync();
            await _services.WatchedElsewhereAsync("10020101", "10020102", "10020103");
            var phone = SwitchOn();
            ServicesFixture.Synchronised(phone);
            // Row is "id#N", where N is Copper Orbit's position among the card name views.
            var row = Nth(phone, "ShowPageDetailsRelatedShowCardView_NameTextView", "Copper Orbit");
            // The episodes-left line at the same position as the name line is taken as that card's
            // next-episode text, which assumes every card shows both views.
            var next = phone.DescribeScreen().Split('\n').Where(l => l.Contains("#ShowPageDetailsRelatedShowCardView_EpisodesLeftTextView ")).ElementAt(int.Parse(row.Split('#')[1]) - 1);
            // Reads the stub's history count under the state's Sync lock, like the other reads of
            // shared state in these tests.
            int Seen() { lock (_services.State.Sync) return _services.State.Me.History.Count; }
            var seenBefore = Seen();

            // The chooser left without a choice marks nothing.
            phone.Do("swipe " + row + " right");
            Assert.Contains("What do you want to do?", phone.DescribeScreen());
            phone.Do("back");
            Assert.Equal(seenBefore, Seen());

            phone.Do("swipe " + row + " right");
            // Takes the chooser's first entry, the one expected to mark the next episode seen.
            phone.Do("tap android:text1#1");
            // Exactly one new history entry is expected, not one per episode left.
            await ServicesFixture.WaitForAsync(() => Seen() == seenBefore + 1);
            // The episode the row named as next is the one trakt got.
            var number = System.Text.RegularExpressions.Regex.Match(next, @"S(\d+)E(\d+)");
            lock (_services.State.Sync)
                Assert.Equal(10020000 + int.Parse(number.Groups[1].Value) * 100 + int.Parse(number.Groups[2].Value), _services.State.Me.History.Last().ItemId);
            // After the sync the same card must name a later episode than the one just marked.
            ServicesFixture.Synchronised(phone);
            var after = phone.DescribeScreen().Split('\n').Where(l => l.Contains("#ShowPageDetailsRelatedShowCardView_EpisodesLeftTextView ")).ElementAt(int.Parse(row.Split('#')[1]) - 1);
            Assert.NotEqual(next, after);

            // The long-press menu offers the same for the next one.
            phone.Do("tap " + row + " long");
            phone.Do("tap address_bar_episodedetails_setasseen");
            // The second chooser entry is used this time, and one more history entry is expected.
            phone.Do("tap android:text1#2");
            await ServicesFixture.WaitForAsync(() => Seen() == seenBefore + 2);
        }

        [Fact]
        public async Task TheCalendarShowsTheAiredAndComingEpisodesAndOpensOne()
        {
            await _services.SignInAsync();
            await _services.OnlyWatchedElsewhereAsync("1004", "10040101");
            var phone = SwitchOn();
            ServicesFixture.Synchronised(phone);
            // Two swipes left move the home pager from my shows to the calendar tab in this setup.
            phone.Do("swipe home_viewPager left");
            phone.Do("swipe home_viewPager left");

            var screen = phone.DescribeScreen();
            Assert.Contains("S1E1: First Call", screen);
            Assert.Contains("S1E3: Whiteout", screen);
            // Episode 1, seeded as watched, carries the watched indicator.
            Assert.Contains("#isSeenIndicator \"Watched\"", screen);
            // No unfilled format placeholder is left on any calendar line.
            Assert.DoesNotContain("{0}", screen);

            phone.Do("tap " + Nth(phone, "episodeTitle", "S1E2: Switchback"));
            // An episode tapped in the calendar opens a popup, not a new activity.
            Assert.NotEmpty(StandInScreen.OpenPopups);
            Assert.Contains("Switchback", phone.DescribeScreen());
        }

        [Fact]
        public async Task MyMoviesListsAreSortedAsChosen()
        {
            await _services.SignInAsync();
            // Movies 2002 and 2005 go on the watchlist, giving two titles whose order can be
            // compared.
            await _services.ElsewhereAsync("watchlist", "{\"movies\":[{\"ids\":{\"trakt\":2002}},{\"ids\":{\"trakt\":2005}}]}");
            var phone = SwitchOn();
            ServicesFixture.Synchronised(phone);
            phone.Do("menu home_menu_movies");
            Assert.IsType<MoviesListsView>(StandInScreen.TopActivity);
            // The watchlist is the tab after discover.
            phone.Do("swipe MoviesListsView_ViewPager left");
            var screen = phone.DescribeScreen();
            Assert.True(IndexOf(screen, "Brass Meridian") < IndexOf(screen, "Fourth Signal"));

            // The sort chooser left without a choice keeps the order.
            phone.Do("menu actionSort");
            phone.Do("back");
            screen = phone.DescribeScreen();
            Assert.True(IndexOf(screen, "Brass Meridian") < IndexOf(screen, "Fourth Signal"));

            phone.Do("menu actionSort");
            // The second sort option reverses the two titles.
            phone.Do("tap android:text1#2");
            screen = phone.DescribeScreen();
            Assert.True(IndexOf(screen, "Fourth Signal") < IndexOf(screen, "Brass Meridian"));
            phone.Do("menu actionSort");
            // Leaves the first sort option chosen again; this step is not asserted.
            phone.Do("tap android:text1#1");
        }

        [Fact]
        public async Task TheAppSynchronisesWithTraktOnStartAndThePulledMoviesTab()
        {
            await _services.SignInAsync();
            await _services.ElsewhereAsync("watchlist", "{\"shows\":[{\"ids\":{\"trakt\":1005}}]}");
            var phone = SwitchOn();
            // The start's own synchronisation brings the show added elsewhere.
            for (var i = 0; i < 100 && !phone.DescribeScreen().Contains("Ledger of Small Gods"); i++)
                phone.Settle();
            // Checked after the loop so that a sync which never brings the show fails here.
            Assert.Contains("Ledger of Small Gods", phone.DescribeScreen());
            ServicesFixture.Synchronised(phone);
            // Adds movie 2004 to the watchlist, collects 2001 and removes 2001 from the history,
            // all on the stub, before the movies tab is refreshed.
            await _services.ElsewhereAsync("watchlist", "{\"movies\":[{\"ids\":{\"trakt\":2004}}]}");
            await _services.ElsewhereAsync("collection", "{\"movies\":[{\"ids\":{\"trakt\":2001}}]}");
            await _services.ElsewhereAsync("history/remove", "{\"movies\":[{\"ids\":{\"trakt\":2001}}]}");

            phone.Do("swipe myMovieFragment_SwipeRefreshLayout down");
            ServicesFixture.Synchronised(phone);

            var screen = phone.DescribeScreen();
            Assert.Contains("Glacier Nine", screen);
            Assert.Contains("Paper Lanterns Over Vell", screen);
            // The empty-state text must not appear once the pulled movies are listed.
            Assert.DoesNotContain("Nothing to display here", screen);
        }

        /// <summary>
        /// Reads a string by key from the app's translation resources, so checks compare against
        /// the same text the app shows.
        /// </summary>
        private static string Translations(string key) => MIROVIA.i18n.Translations.ResourceManager.GetString(key);

        /// <summary>What the phone printed after the screen ("-- intent: ...") since the given log entry.</summary>
        private static string PrintedSince(long sequence) => string.Join("\n", StandInLog.Since(sequence).Select(e => "-- " + e));

        [Fact]
        public async Task TheHomeMenuShowsTheAboutTextAndTheChangeLog()
        {
            await _services.SignInAsync();
            var phone = SwitchOn();

            phone.Do("menu home_menu_about");
            var screen = phone.DescribeScreen();
            Assert.Contains(Translations("Home_UserMenu_About_Content"), screen);
            Assert.Contains("Do you like this app and want to support it?", screen);
            // Closes the about dialog before the change log opens.
            phone.Do("tap android:button1");

            phone.Do("menu home_menu_changeLog");
            screen = phone.DescribeScreen();
            // Two different change log entries must both be on the screen.
            Assert.Contains(MIROVIA.Core.strings.ChangelogiOS.ChangelogStrings.Version016_8, screen);
            Assert.Contains(MIROVIA.Core.strings.ChangelogiOS.ChangelogStrings.Version002_0, screen);
            phone.Do("tap android:button1");
            // Closing the change log leaves no popup open.
            Assert.Empty(StandInScreen.OpenPopups);
        }

        [Fact]
        public async Task TheHomeMenuContactsTheDeveloperByMailAndOpensTheFacebookPage()
        {
            await _services.SignInAsync();
            var phone = SwitchOn();

            phone.Do("menu home_menu_contactMe");
            var screen = phone.DescribeScreen();
            Assert.Contains(Translations("Home_Menu_ContactMe_Reason_DataMissing"), screen);
            Assert.Contains(Translations("Home_Menu_ContactMe_Reason_WannaTalk"), screen);
            // The sequence is taken before the tap, so PrintedSince holds only what the tap
            // printed.
            var before = StandInLog.LastSequence;
            phone.Do("tap android:text1#2");
            var printed = PrintedSince(before);
            Assert.Contains("-- intent: VIEW mailto:contact@lorvavex.com?subject=", printed);
            // The chosen second reason must appear, escaped, in the mail intent.
            Assert.Contains(Uri.EscapeDataString(Translations("Home_Menu_ContactMe_Reason_WannaTalk")), printed);

            before = StandInLog.LastSequence;
            phone.Do("menu home_menu_followOnFacebook");
            Assert.Contains("-- intent: VIEW https://www.facebook.com/", PrintedSince(before));
        }

        [Fact]
        public async Task AUserOfSomeDaysIsAskedToRateTheAppAndALikeOpensTheStore()
        {
            await _services.SignInAsync();
            // The app's rate-me state of a user who started it six days ago and was never asked.
            Microsoft.Maui.Storage.Preferences.Default.Set("FirstRateMeStartDate", DateTime.UtcNow.AddDays(-6));
            Microsoft.Maui.Storage.Preferences.Default.Set("AndroidRateMeStartDate", DateTime.UtcNow.AddDays(-6));
            Microsoft.Maui.Storage.Preferences.Default.Set("NotificationScheduledTime", DateTime.UtcNow.AddDays(-1));
            // With no earlier prompt counted, the next start is due to ask.
            LocalSettingsService.Instance.RateMeDisplayedCount = 0;
            var phone = SwitchOn();

            // The rate prompt appears at start-up without any command.
            Assert.Contains(Translations("RateMe_Content_Text"), phone.DescribeScreen());
            var before = StandInLog.LastSequence;
            phone.Do("tap android:button1");
            Assert.Contains("-- intent: VIEW market://details?id=", PrintedSince(before));
            // Accepting counts one display, which keeps the prompt from showing at the next start.
            Assert.Equal(1, LocalSettingsService.Instance.RateMeDisplayedCount);

            // Not asked again at the next start; the menu still leads to the store.
            phone = SwitchOn();
            Assert.DoesNotContain(Translations("RateMe_Content_Text"), phone.DescribeScreen());
            before = StandInLog.LastSequence;
            phone.Do("menu home_menu_rateTheApp");
            Assert.Contains("-- intent: VIEW market://details?id=", PrintedSince(before));
        }
    }
}
