using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.Settings;
using MIROVIA.Device;
using MIROVIA.Droid.UI.Views;
using Xunit;
using ResourceId = _Microsoft.Android.Resource.Designer.ResourceConstant.Id;

namespace MIROVIA.Tests
{
    /// <summary>The show page as a user runs it on the phone, against stubs/Services.</summary>
    [Collection("services")]
    public class ShowJobsTests
    {
        /// <summary>
        /// Fixture shared by every test in the "services" collection; its `State` must be read
        /// under `State.Sync`, as the helper predicates below do.
        /// </summary>
        private readonly ServicesFixture _services;

        /// <summary>
        /// xUnit passes in the single fixture instance through the `[Collection("services")]`
        /// attribute.
        /// </summary>
        public ShowJobsTests(ServicesFixture services)
        {
            _services = services;
        }

        /// <summary>
        /// Opens The Saltmarsh Ledger from a link and, when asked, a show among its similar shows (as the app opens
        /// a show by its id).
        /// </summary>
        private async Task<(Phone Phone, ShowDetailsView Page)> OpenShowAsync(string similarTitle = null)
        {
            // Signing in comes first so the new phone starts with a session.
            await _services.SignInAsync();
            var phone = new Phone(_services.Address, TextWriter.Null);
            phone.Do("open https://trakt.tv/shows/the-saltmarsh-ledger");
            // `IsType` fails the test unless the link actually brought up the show page as the top
            // activity.
            var page = Assert.IsType<ShowDetailsView>(StandInScreen.TopActivity);
            if (similarTitle != null)
            {
                // One swipe left brings up the tab that lists similar shows.
                phone.Do("swipe ShowDetailsView_ViewPager left");
                await ServicesFixture.WaitForAsync(() => page.ViewModel.SimilarShows?.Any() == true);
                phone.Settle();
                // Only lines tagged `#show_title` count, so their order is the order of the
                // similar-show titles on screen.
                var titles = phone.DescribeScreen().Split('\n').Where(l => l.Contains("#show_title ")).ToList();
                // `FindIndex` is zero-based and the selector is one-based: a title on the third
                // `#show_title` line is tapped as `show_title#3`.
                phone.Do("tap show_title#" + (titles.FindIndex(l => l.Contains('"' + similarTitle + '"')) + 1));
                // The quick peek opens the chosen show as a new page, which replaces `page` below.
                phone.Do("tap messageService_quickPeekOpenButton");
                page = Assert.IsType<ShowDetailsView>(StandInScreen.TopActivity);
                // Waiting for the title to match makes sure the view model has loaded the chosen
                // show and not the first one.
                await ServicesFixture.WaitForAsync(() => page.ViewModel.ShowInfo?.Title == similarTitle);
            }
            // Checkboxes and menu items depend on both the seasons and the managed-state flag, so
            // the method returns only when both are ready.
            await ServicesFixture.WaitForAsync(() => page.ViewModel.Seasons != null && page.ViewModel.IsShowManagedComputedOnce);
            phone.Settle();
            return (phone, page);
        }

        /// <summary>Lets the phone work (the app delays its writes to trakt a few seconds) until the condition holds.</summary>
        private static void WaitOn(Phone phone, Func<bool> condition)
        {
            // The condition is checked before each round, so it returns at once if already true;
            // otherwise at most 60 rounds of settling plus 250 ms sleeps, about 15 seconds.
            for (var i = 0; i < 60 && !condition(); i++)
            {
                phone.Settle();
                System.Threading.Thread.Sleep(250);
            }
            // Rechecking after the loop turns a timeout into a test failure.
            Assert.True(condition());
        }

        /// <summary>
        /// True for any episode history entry with that id; `Plays` below counts them instead, so
        /// an episode seen twice gives 2.
        /// </summary>
        private bool Watched(long episodeId) { lock (_services.State.Sync) return _services.State.Me.History.Any(h => h.Kind == "episode" && h.ItemId == episodeId); }

        private int Plays(long episodeId) { lock (_services.State.Sync) return _services.State.Me.History.Count(h => h.Kind == "episode" && h.ItemId == episodeId); }

        /// <summary>
        /// A show counts as added if it is in either the collection or the watchlist.
        /// </summary>
        private bool Collected(long showId) { lock (_services.State.Sync) return _services.State.Me.Collection.Any(c => c.Kind == "show" && c.Id == showId) || _services.State.Me.Watchlist.Any(c => c.Kind == "show" && c.Id == showId); }

        [Fact]
        public async Task TheShowPageShowsItsInfosCastSimilarShowsNewsAndUpcomingEpisodes()
        {
            var (phone, page) = await OpenShowAsync();
            // Opened from a link by its slug, the page still finds the show's artwork.
            WaitOn(phone, () => phone.DescribeScreen().Contains("#EpisodeListHeaderShowDetailsSummaryList_BackgroundIV image http"));

            // The first swipe moves from the episode list to the info tab.
            phone.Do("swipe ShowDetailsView_ViewPager left");
            await ServicesFixture.WaitForAsync(() => page.ViewModel.Cast != null && page.ViewModel.SimilarShows != null);
            phone.Settle();
            var infos = phone.DescribeScreen();
            // A leftover `{0}` would mean a format string was shown without its value.
            Assert.DoesNotContain("{0}", infos);
            Assert.Contains("#show_info_genre_header \"Genre : \"", infos);
            Assert.Contains("\"S1\"", infos);
            Assert.Contains("#show_title \"Copper Orbit\"", infos);
            // The cast name is checked through the row views rather than the screen text.
            var cast = page.FindViewById<LinearLayout>(ResourceId.show_info_cast_container);
            Assert.Contains(Enumerable.Range(0, cast.ChildCount), i => cast.GetChildAt(i).FindViewById<TextView>(ResourceId.show_Infos_peopleRow_RealName)?.Text == "Ilsa Varnholt");

            // The next tab must show an aired episode line; it may load late, so the test waits
            // for it.
            phone.Do("swipe ShowDetailsView_ViewPager left");
            await ServicesFixture.WaitForAsync(() => phone.DescribeScreen().Contains("(S02E05) aired on Harbor One"));

            // Two more swipes reach the tab with the upcoming episode.
            phone.Do("swipe ShowDetailsView_ViewPager left");
            phone.Do("swipe ShowDetailsView_ViewPager left");
            await ServicesFixture.WaitForAsync(() => phone.DescribeScreen().Contains("S2E7: Margins"));
        }

        [Fact]
        public async Task MarkingAnEpisodeOfAShowNotYetAddedOffersToAddItThenMarksItSeenOrNotSeen()
        {
            // This forces the question dialogs the steps below answer; the setting is global,
            // hence the restore in `finally`.
            LocalSettingsService.Instance.Data_SetAsSeenAction = SetAsSeenAction.AskUserEachTime;
            try
            {
                var (phone, page) = await OpenShowAsync("Copper Orbit");
                const long e1 = 10020101, e2 = 10020102, e3 = 10020103;

                // Season 1 lists its episodes last first: the 8th checkbox is episode 3, with two earlier ones unseen.
                phone.Do("tap EpisodeListItem_IsSeenCheckbox#8");
                Assert.Contains("S01E03", phone.DescribeScreen());
                phone.Do("tap android:button2");                  // no, this one only
                phone.Do("tap android:text1#2");                  // at its air date
                var question = phone.DescribeScreen();
                Assert.Contains("Show Copper Orbit is not in your collection", question);
                // `button1` accepts adding the show that is not yet added.
                phone.Do("tap android:button1");
                WaitOn(phone, () => Watched(e3) && Collected(1002));
                // Episode 1 stays unseen because only episode 3 was chosen.
                Assert.False(Watched(e1));

                // Tapping the same checkbox again marks episode 3 not seen.
                phone.Do("tap EpisodeListItem_IsSeenCheckbox#8");
                WaitOn(phone, () => !Watched(e3));

                // Counting last first, if checkbox 8 is episode 3 then row 9 is episode 2.
                phone.Do("tap EpisodeListItem_DetailButton#9");
                phone.Do("tap ShowDetailsView_EpisodeMenuItems_MarkAsSeenAtAGivenDate");
                phone.Do("type messageService_dateInput 2026-02-30");   // no such day: nothing is marked
                phone.Do("tap android:button1");
                // Checked right away, with no wait, because the invalid date must not start any
                // write.
                Assert.False(Watched(e2));
                phone.Do("tap EpisodeListItem_DetailButton#9");
                phone.Do("tap ShowDetailsView_EpisodeMenuItems_MarkAsSeenAtAGivenDate");
                phone.Do("type messageService_dateInput 2026-03-14");
                phone.Do("tap android:button1");
                WaitOn(phone, () => Watched(e2));
                lock (_services.State.Sync)
                    Assert.Equal(new DateTime(2026, 3, 14), _services.State.Me.History.Single(h => h.ItemId == e2).WatchedAt.ToLocalTime().Date);

                phone.Do("tap EpisodeListItem_MainText#9");
                Assert.Contains("#episodeDetails_card_episode_name \"S1E2 - Ore Debt\"", phone.DescribeScreen());
                // Seeing again adds a second history entry rather than replacing the first.
                phone.Do("tap episodeDetails_card_episode_setAsSeenAgain");
                WaitOn(phone, () => Plays(e2) == 2);
            }
            finally
            {
                LocalSettingsService.Instance.Data_SetAsSeenAction = SetAsSeenAction.SetAsSeenAtCurrentDate;
            }
        }

        /// <summary>
        /// Matches hidden entries by both kind and id, so a hidden season never counts as a hidden
        /// show.
        /// </summary>
        private bool Hidden(string kind, long id) { lock (_services.State.Sync) return _services.State.Me.Hidden.Any(h => h.Kind == kind && h.Id == id); }

        [Fact]
        public async Task AnEpisodeMarkedSeenFromItsCardAddsTheShowNotYetAdded()
        {
            var (phone, _) = await OpenShowAsync("Hollow Pines Rescue");
            // The list lines are searched by episode title so the tap does not depend on the row
            // order.
            var mains = phone.DescribeScreen().Split('\n').Where(l => l.Contains("#EpisodeListItem_MainText ")).ToList();
            phone.Do("tap EpisodeListItem_MainText#" + (mains.FindIndex(l => l.Contains("\"First Call\"")) + 1));
            phone.Do("tap episodeDetails_card_episode_markAsSeen");
            phone.Do("tap android:text1#1");                      // at the current date
            Assert.Contains("Show Hollow Pines Rescue is not in your collection", phone.DescribeScreen());
            // Accepting adds the show, which the wait then checks together with the episode.
            phone.Do("tap android:button1");
            WaitOn(phone, () => Collected(1004) && Watched(10040101));

            // The page's menu removes it again.
            phone.Do("back");
            // Removal may or may not ask for confirmation; the popup is confirmed only if one is
            // open.
            phone.Do("menu ShowDetailsView_MenuItems_RemoveShow");
            if (StandInScreen.OpenPopups.Any())
                phone.Do("tap android:button1");
            WaitOn(phone, () => !Collected(1004));
        }

        [Fact]
        public async Task AWholeSeasonOrAnEpisodeWithTheEarlierOnesIsMarkedSeenOrNotSeenAndASeasonHidden()
        {
            var (phone, page) = await OpenShowAsync("Kitchen Parliament");

            // The seasons are listed last first: the second season row is season 1.
            phone.Do("tap SeasonListItem_MoreAction#2");
            // The season's action menu rows have no own id, so the wanted item is found by its
            // text among the `android:text1` lines.
            var items = phone.DescribeScreen().Split('\n').Where(l => l.Contains("#android:text1 ")).ToList();
            phone.Do("tap android:text1#" + (items.FindIndex(l => l.Contains("\"Mark season as seen\"")) + 1));
            if (StandInScreen.OpenPopups.Any())
                phone.Do("tap android:button1");
            // All six episodes of season 1 must be in history.
            WaitOn(phone, () => Enumerable.Range(1, 6).All(n => Watched(10030100 + n)));

            // Season 1 lists its episodes last first: the 4th episode menu is episode 3's.
            phone.Do("tap EpisodeListItem_DetailButton#4");
            phone.Do("tap ShowDetailsView_EpisodeMenuItems_MarkAsNotSeenWithPrevious");
            // Episodes 1 to 3 go not seen and episode 4 stays seen, so only the earlier ones are
            // affected.
            WaitOn(phone, () => Enumerable.Range(1, 3).All(n => !Watched(10030100 + n)) && Watched(10030104));

            // From the first episode of season 2, the earlier ones are season 1's: they go not seen too.
            phone.Do("tap SeasonListItem_MainText#1");
            phone.Do("tap EpisodeListItem_DetailButton#6");
            phone.Do("tap ShowDetailsView_EpisodeMenuItems_MarkAsSeen");
            // `button2` marks just this episode, as in the earlier test.
            phone.Do("tap android:button2");
            if (StandInScreen.OpenPopups.Any())
                phone.Do("tap android:button1");
            WaitOn(phone, () => Watched(10030201));
            phone.Do("tap EpisodeListItem_DetailButton#6");
            phone.Do("tap ShowDetailsView_EpisodeMenuItems_MarkAsNotSeenWithPrevious");
            // Episodes 1 to 3 were already not seen, so this checks that episodes 4 to 6 of season
            // 1 go not seen too.
            WaitOn(phone, () => !Watched(10030201) && Enumerable.Range(4, 3).All(n => !Watched(10030100 + n)));

            phone.Do("tap SeasonListItem_MoreAction#1");
            items = phone.DescribeScreen().Split('\n').Where(l => l.Contains("#android:text1 ")).ToList();
            phone.Do("tap android:text1#" + (items.FindIndex(l => l.Contains("\"Hide season\"")) + 1));
            // Only checks that some season is hidden, not which one.
            WaitOn(phone, () => { lock (_services.State.Sync) return _services.State.Me.Hidden.Any(h => h.Kind == "season"); });
        }

        [Fact]
        public async Task AShowIsAddedHiddenUnhiddenAndRemovedFromItsPageMenu()
        {
            var (phone, page) = await OpenShowAsync("Hollow Pines Rescue");
            // The show must start out not added for the add step to mean anything.
            Assert.False(Collected(1004));

            phone.Do("menu ShowDetailsView_MenuItems_AddShow");
            // Both the stored collection and the view model's own flag must reflect the add.
            WaitOn(phone, () => Collected(1004) && page.ViewModel.IsShowManaged);

            phone.Do("menu ShowDetailsView_MenuItems_Hide");
            WaitOn(phone, () => Hidden("show", 1004));
            phone.Do("menu ShowDetailsView_MenuItems_UnHide");
            WaitOn(phone, () => !Hidden("show", 1004));

            phone.Do("menu ShowDetailsView_MenuItems_RemoveShow");
            if (StandInScreen.OpenPopups.Any())
                phone.Do("tap android:button1");
            WaitOn(phone, () => !Collected(1004));
        }

        [Fact]
        public async Task APersonalNoteLinksSharingAndTheFullScreenImageWorkFromTheShowPage()
        {
            var (phone, page) = await OpenShowAsync("Ledger of Small Gods");

            phone.Do("menu ShowDetailsView_MenuItems_PersonalNote");
            // The typed note is confirmed with `button1`; the info tab reached by the swipe then
            // shows it.
            phone.Do("type messageService_textInput Rewatch with Sam");
            phone.Do("tap android:button1");
            phone.Do("swipe ShowDetailsView_ViewPager left");
            Assert.Contains("Rewatch with Sam", phone.DescribeScreen());
            phone.Do("menu ShowDetailsView_MenuItems_PersonalNote");
            phone.Do("type messageService_textInput Not this one");
            // `button2` cancels, so the earlier note must still be shown.
            phone.Do("tap android:button2");
            Assert.Contains("Rewatch with Sam", phone.DescribeScreen());

            // Only log entries after this mark are looked at, so intents from earlier steps do not
            // count.
            var before = StandInLog.LastSequence;
            phone.Do("tap show_info_OpenInTrakt_button");
            phone.Do("tap show_info_open_justwatch");
            phone.Do("menu ShowDetailsView_MenuItems_Share");
            var intents = StandInLog.Since(before).Where(e => e.Kind == "intent").Select(e => e.Text).ToList();
            Assert.Contains(intents, t => t.StartsWith("VIEW https://trakt.tv/shows/"));
            // The title is sent URL-encoded, with spaces as `%20`.
            Assert.Contains(intents, t => t.Contains("justwatch.com/us/search?q=Ledger%20of%20Small%20Gods"));
            Assert.Contains(intents, t => t.Contains("SEND") && t.Contains("\"Ledger of Small Gods\" https://trakt.tv/shows/ledger-of-small-gods"));

            // Full-screen viewing needs the final background URL, so the test waits for it first.
            WaitOn(phone, () => !string.IsNullOrEmpty(page.ViewModel.BackgroundImageUrlManager.FinalImageUrl));
            phone.Do("menu ShowDetailsView_MenuItems_ViewFullImage");
            var full = phone.DescribeScreen();
            Assert.Contains("#messageService_fullScreenImage image http", full);

            // A movie's page sets its own note; the show's does not show on it.
            phone.Do("open https://trakt.tv/movies/the-velvet-heist-of-ormond-street-2026");
            // The movie page counts as loaded once a cast name is on screen.
            await ServicesFixture.SettleUntilAsync(phone, () => phone.DescribeScreen().Contains("\"Tomas Brevik\""));
            phone.Do("menu MovieDetailsView_MenuItems_PersonalNote");
            phone.Do("type messageService_textInput Movie night");
            phone.Do("tap android:button1");
            Assert.Contains("Your personal note : Movie night", phone.DescribeScreen());
            Assert.DoesNotContain("Rewatch with Sam", phone.DescribeScreen());
        }

        /// <summary>Clicks the view showing that text, on the top popup or else on the top screen (rows and chips without an id).</summary>
        internal static void TapText(string text)
        {
            // Depth-first search that returns the first view, in child order, whose text equals
            // `text` exactly.
            Android.Views.View Find(Android.Views.View view)
            {
                if (view is TextView tv && tv.Text == text)
                    return view;
                if (view is Android.Views.ViewGroup group)
                    for (var i = 0; i < group.ChildCount; i++)
                        if (Find(group.GetChildAt(i)) is Android.Views.View found)
                            return found;
                return null;
            }
            // Popups are reversed so the most recently opened is searched first, and the
            // activity's window comes last; any other popup type maps to null, which `Find` simply
            // passes over.
            var roots = StandInScreen.OpenPopups.Reverse().Select(p => p switch
            {
                Dialog dialog => dialog.Window.DecorView,
                PopupWindow window => window.ContentView,
                _ => null,
            }).Append(StandInScreen.TopActivity.Window.DecorView);
            // The click runs under the main thread's synchronization context, so continuations
            // posted by click handlers run there; the caller's context is put back in `finally`,
            // even if the assertion fails.
            var callersContext = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(Android.OS.MainThread.SynchronizationContext);
            try
            {
                // `PerformClick` is only called on a match; with no match the value is null, and
                // the assertion fails just as it does when the click is not handled.
                Assert.True(roots.Select(Find).FirstOrDefault(v => v != null)?.PerformClick());
            }
            finally
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(callersContext);
            }
        }

        [Fact]
        public async Task APlayOfAnEpisodeSeenTwiceIsRemovedFromItsSeenAtDates()
        {
            const long e1 = 10030101;
            await _services.SignInAsync();
            // Starts from a state with episode 1 of this show watched once.
            await _services.OnlyWatchedElsewhereAsync("1003", e1.ToString());
            var earlier = DateTime.UtcNow.AddDays(-20);
            // A second play 20 days earlier is added in the same UTC timestamp format, giving the
            // episode two plays.
            await _services.ElsewhereAsync("history", "{\"episodes\":[{\"ids\":{\"trakt\":" + e1 + "},\"watched_at\":\"" + earlier.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") + "\"}]}");
            var (phone, page) = await OpenShowAsync("Kitchen Parliament");
            // The plays counter on the episode row shows the two plays.
            Assert.Contains("#EpisodeListItem_HowManyPlays \"2\"", phone.DescribeScreen());

            var mains = phone.DescribeScreen().Split('\n').Where(l => l.Contains("#EpisodeListItem_MainText ")).ToList();
            phone.Do("tap EpisodeListItem_MainText#" + (mains.FindIndex(l => l.Contains("\"Order, Order\"")) + 1));
            // Reads the "Watched at: " rows from the episode card, without their quotes, as the
            // user sees them.
            string[] SeenAt() => phone.DescribeScreen().Split('\n').Where(l => l.Contains("\"Watched at: ")).Select(l => l.Trim().Trim('"')).ToArray();
            WaitOn(phone, () => SeenAt().Length == 2);

            // The rows list the newest play first: the second one is the earlier play.
            var kept = SeenAt()[0];
            // These rows have no id, so `TapText` clicks one by its text.
            TapText(SeenAt()[1]);
            Assert.Contains("#android:message \"Remove\"", phone.DescribeScreen());
            phone.Do("tap android:button1");
            WaitOn(phone, () => Plays(e1) == 1);
            lock (_services.State.Sync)
                Assert.True(_services.State.Me.History.Single(h => h.ItemId == e1).WatchedAt > earlier.AddDays(1));
            WaitOn(phone, () => SeenAt().SequenceEqual(new[] { kept }));

            // Back on the show page the episode is still seen, once.
            phone.Do("back");
            // The plays counter is gone from the list once the episode has a single play.
            WaitOn(phone, () => !phone.DescribeScreen().Contains("#EpisodeListItem_HowManyPlays"));
            // View model ids are strings, hence `e1.ToString()`.
            var episode = page.ViewModel.Seasons.SelectMany(s => s).Single(e => e.Episode.Id == e1.ToString());
            Assert.True(episode.IsSeen);
            Assert.Equal(1, episode.NumberOfPlays);
        }
    }
}
