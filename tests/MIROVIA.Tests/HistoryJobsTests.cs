using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Device;
using MIROVIA.Droid.UI.Views.UserHistory;
using Xunit;

namespace MIROVIA.Tests
{
    /// <summary>The history and stats jobs (my history, friends' history, my stats, friends' stats) played on the phone against stubs/Services.</summary>
    [Collection("services")]
    public class HistoryJobsTests
    {
        private readonly ServicesFixture _services;

        public HistoryJobsTests(ServicesFixture services)
        {
            _services = services;
        }

        private Phone SwitchOn() => new Phone(_services.Address, TextWriter.Null);


        /// <summary>Waits with the phone's main thread running until the screen shows what is looked for.</summary>
        private static async Task<string> ScreenWhenAsync(Phone phone, Func<string, bool> condition)
        {
            try
            {
                await ServicesFixture.SettleUntilAsync(phone, () => condition(phone.DescribeScreen()));
            }
            catch (Exception e)
            {
                throw new Exception("screen was:\n" + phone.DescribeScreen(), e);
            }
            return phone.DescribeScreen();
        }

        private static int IndexOf(string screen, string text) => screen.IndexOf(text, StringComparison.Ordinal);

        private static string Iso(DateTime at) => at.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");

        [Fact]
        public async Task MyHistoryListsTheEpisodesIWatchedNewestFirstAndALongPressRemovesOne()
        {
            await _services.SignInAsync();
            await _services.ElsewhereAsync("history/remove", "{\"shows\":[{\"ids\":{\"trakt\":1003}},{\"ids\":{\"trakt\":1005}}]}");
            var now = DateTime.UtcNow;
            await _services.ElsewhereAsync("history", "{\"episodes\":[{\"ids\":{\"trakt\":10030102},\"watched_at\":\"" + Iso(now.AddMinutes(-20)) +
                                                      "\"},{\"ids\":{\"trakt\":10050103},\"watched_at\":\"" + Iso(now.AddMinutes(-5)) + "\"}]}");
            var phone = SwitchOn();
            ServicesFixture.Synchronised(phone);
            LocalSettingsService.Instance.IncludeFriendsHistoryInDisplayedHistory = true;

            phone.Do("menu home_menu_userHistory");
            Assert.IsType<UserHistoryView>(StandInScreen.TopActivity);
            var screen = await ScreenWhenAsync(phone, s => s.Contains("Ledger of Small Gods") && s.Contains("Kitchen Parliament"));
            // Both plays, each with its episode line; the later one first.
            Assert.Contains("A God of Lost Buttons", screen);
            Assert.True(IndexOf(screen, "Ledger of Small Gods") < IndexOf(screen, "Kitchen Parliament"));
            Assert.Contains("The Soup Vote", screen.Substring(IndexOf(screen, "Kitchen Parliament")));
            Assert.True(IndexOf(screen, "A God of Lost Buttons") < IndexOf(screen, "Kitchen Parliament"));

            // A long press on a play of mine asks, then removes it from my history, on trakt too.
            var titles = screen.Split('\n').Where(l => l.Contains("#showTitle ")).ToList();
            phone.Do("tap showTitle#" + (titles.FindIndex(l => l.Contains("\"Kitchen Parliament\"")) + 1) + " long");
            Assert.Contains("#android:message \"Remove\"", phone.DescribeScreen());
            phone.Do("tap android:button1");
            await ServicesFixture.WaitForAsync(() => { lock (_services.State.Sync) return !_services.State.Me.History.Any(h => h.ItemId == 10030102); });
            screen = await ScreenWhenAsync(phone, s => !s.Contains("Kitchen Parliament") && s.Contains("Ledger of Small Gods"));

            // A friend's play is not mine to remove: a long press on it asks nothing.
            var rows = screen.Split("#showTitle ").Skip(1).ToList();
            phone.Do("tap showTitle#" + (rows.FindIndex(r => r.Contains("#name \"Tess Okafor\"")) + 1) + " long");
            Assert.DoesNotContain("#android:message", phone.DescribeScreen());
        }

        [Fact]
        public async Task FriendsHistoryShowsWithTheFilterOnAndNotWithItOff()
        {
            await _services.SignInAsync();
            var phone = SwitchOn();
            ServicesFixture.Synchronised(phone);
            phone.Do("menu home_menu_userHistory");
            Assert.IsType<UserHistoryView>(StandInScreen.TopActivity);
            string friend;
            lock (_services.State.Sync)
                friend = _services.State.Users["harbor-watcher"].Name;

            void Toggle()
            {
                phone.Do("tap phoneBottomPart");
                phone.Do("tap filterFriendsHistory_IncludeIFriendsButton");
            }

            if (!LocalSettingsService.Instance.IncludeFriendsHistoryInDisplayedHistory)
                Toggle();
            Assert.True(LocalSettingsService.Instance.IncludeFriendsHistoryInDisplayedHistory);
            await ScreenWhenAsync(phone, s => s.Contains("\"" + friend + "\""));

            Toggle();
            Assert.False(LocalSettingsService.Instance.IncludeFriendsHistoryInDisplayedHistory);
            await ScreenWhenAsync(phone, s => !s.Contains("\"" + friend + "\""));
            Toggle();
            await ScreenWhenAsync(phone, s => s.Contains("\"" + friend + "\""));
        }

        /// <summary>Each show's plays set to one episode (a show left with none keeps its rows in the cache, as the query says), then the home's stats tab.</summary>
        private async Task<Phone> StatsPageAsync()
        {
            await _services.SignInAsync();
            foreach (var show in new[] { "1001", "1002", "1003", "1004", "1005" })
                await _services.OnlyWatchedElsewhereAsync(show, show + "0101");
            // Ledger of Small Gods has not aired yet: on the watchlist, it stands on the home all the same.
            await _services.ElsewhereAsync("watchlist", "{\"shows\":[{\"ids\":{\"trakt\":1005}}]}");
            var phone = SwitchOn();
            ServicesFixture.Synchronised(phone);
            var settings = LocalSettingsService.Instance;
            var tab = 1 + new[] { settings.IsMoviesDisplayedOnHomeScreen, settings.IsCalendarDisplayed, settings.IsPopularShowsDisplayed }.Count(shown => shown);
            for (var i = 0; i < tab; i++)
                phone.Do("swipe home_viewPager left");
            return phone;
        }

        [Fact]
        public async Task MyStatsSumTheEpisodesIWatchedAndTheirRuntimes()
        {
            var phone = await StatsPageAsync();
            // One episode of each of the five shows on my home, with their runtimes.
            var watchTime = TimeSpan.FromMinutes(48 + 52 + 24 + 44 + 23).ToHumanReadableTimeSpanString();
            var screen = await ScreenWhenAsync(phone, s => s.Contains("#userStats_summaryLabel \"5 "));
            Assert.Contains(watchTime, screen.Substring(IndexOf(screen, "#userStats_summaryLabel")));
            Assert.Contains("/ 5 shows /", screen);
        }

        [Fact]
        public async Task MyStatsAreComparedWithThePeopleIFollow()
        {
            var phone = await StatsPageAsync();
            var screen = await ScreenWhenAsync(phone, s => s.Contains("Tess Okafor") && s.Contains("(You)"));
            // The friend's watch time: the runtimes of the three episodes they watched.
            Assert.Contains(TimeSpan.FromMinutes(140).ToHumanReadableTimeSpanString(), screen);
            // A sync still ends after the stats page has loaded.
            ServicesFixture.Synchronised(phone);

            // The history with my friends' plays then shows each play of mine once.
            LocalSettingsService.Instance.IncludeFriendsHistoryInDisplayedHistory = true;
            phone.Do("menu home_menu_userHistory");
            screen = await ScreenWhenAsync(phone, s => s.Contains("#name \"Tess Okafor\"") && s.Contains("Low Tide"));
            Assert.Single(screen.Split('\n'), l => l.Contains("\"S1E1 - Low Tide\""));
        }
    }
}
