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
                await ServicesFixture.WaitForAsync(() => { phone.Settle(); return condition(phone.DescribeScreen()); });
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
        public async Task MyHistoryListsTheEpisodesIWatchedNewestFirst()
        {
            await _services.SignInAsync();
            await _services.ElsewhereAsync("history/remove", "{\"shows\":[{\"ids\":{\"trakt\":1003}},{\"ids\":{\"trakt\":1005}}]}");
            var now = DateTime.UtcNow;
            await _services.ElsewhereAsync("history", "{\"episodes\":[{\"ids\":{\"trakt\":10030102},\"watched_at\":\"" + Iso(now.AddMinutes(-20)) +
                                                      "\"},{\"ids\":{\"trakt\":10050103},\"watched_at\":\"" + Iso(now.AddMinutes(-5)) + "\"}]}");
            var phone = SwitchOn();
            ServicesFixture.Synchronised(phone);

            phone.Do("menu home_menu_userHistory");
            Assert.IsType<UserHistoryView>(StandInScreen.TopActivity);
            var screen = await ScreenWhenAsync(phone, s => s.Contains("Ledger of Small Gods") && s.Contains("Kitchen Parliament"));
            // Both plays, each with its episode line; the later one first.
            Assert.Contains("A God of Lost Buttons", screen);
            Assert.True(IndexOf(screen, "Ledger of Small Gods") < IndexOf(screen, "Kitchen Parliament"));
            Assert.Contains("The Soup Vote", screen.Substring(IndexOf(screen, "Kitchen Parliament")));
            Assert.True(IndexOf(screen, "A God of Lost Buttons") < IndexOf(screen, "Kitchen Parliament"));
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
    }
}
