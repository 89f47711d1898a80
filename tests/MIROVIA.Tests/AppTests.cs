/*
 * Starts the app the way the phone does, through Phone pointed at the shared ServicesFixture. Each
 * test then checks which activity StandInScreen has on top, what DescribeScreen shows and what
 * StandInLog recorded. The saved sign-in, RemoteQueryBase.AccessTokenInfo and demo mode are static
 * and outlive a test. So each test sets the sign-in (LoginQuery.Disconnect or SignInAsync) before
 * SwitchOn, and undoes demo mode or the account lock in finally blocks.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using MIROVIA.Core.DataManagement;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Login;
using MIROVIA.Device;
using MIROVIA.Droid.UI;
using MIROVIA.Droid.UI.Views;
using Xunit;

namespace MIROVIA.Tests
{
    /// <summary>The app started as the phone starts it (stubs/Device), against stubs/Services.</summary>
    [Collection("services")]
    public class AppTests
    {
        /// <summary>
        /// Supplies the services' address, their mutable State and SignInAsync; xUnit hands the
        /// same instance to every class in the services collection.
        /// </summary>
        private readonly ServicesFixture _services;

        public AppTests(ServicesFixture services)
        {
            _services = services;
        }

        /// <summary>
        /// Each call builds a new Phone, so the app starts from whatever sign-in is saved at that
        /// moment; its text output is discarded.
        /// </summary>
        private Phone SwitchOn() => new Phone(_services.Address, TextWriter.Null);

        [Fact]
        public void WithoutASavedSignInTheAppOpensOnTheStartupPage()
        {
            // Drops any sign-in saved by an earlier test, so the start finds none.
            LoginQuery.Disconnect();

            SwitchOn();

            Assert.IsType<StartupView>(StandInScreen.TopActivity);
        }

        [Fact]
        public async Task WithASavedSignInTheAppOpensOnTheHome()
        {
            await _services.SignInAsync();

            SwitchOn();

            Assert.IsType<HomeView>(StandInScreen.TopActivity);
        }

        [Fact]
        public void SigningInOnTheStartupPageOpensTheHome()
        {
            LoginQuery.Disconnect();
            var phone = SwitchOn();

            phone.Do("tap startup_signInButton");

            Assert.IsType<HomeView>(StandInScreen.TopActivity);
            Assert.True(LoginQuery.TryConnectOffline());
        }

        [Fact]
        public async Task TheDemoModeOpensTheHomeWithoutAnAccount()
        {
            LoginQuery.Disconnect();
            var phone = SwitchOn();
            // Taking the log's last sequence first lets Since(before) see only entries logged from
            // here on.
            var before = StandInLog.LastSequence;
            try
            {
                phone.Do("tap startup_demoButton");

                Assert.IsType<HomeView>(StandInScreen.TopActivity);
                Assert.True(StandardQueryBase.IsDemoMode);
                // The home lists the demo database's shows and movies, without an error.
                await ServicesFixture.SettleUntilAsync(phone, () => phone.DescribeScreen().Contains("\"The Saltmarsh Ledger\""));
                Assert.Contains("\"Brass Meridian\"", phone.DescribeScreen());
                // The generic error text is read from the app's resources, so the check follows
                // the resource language in use.
                Assert.DoesNotContain(StandInLog.Since(before), e => e.Kind == "toast" && e.Text.Contains(Translations("Error_GenericText_Part1_Text")));

                phone.Do("menu home_menu_signout");
                Assert.IsType<StartupView>(StandInScreen.TopActivity);
                Assert.False(StandardQueryBase.IsDemoMode);
            }
            finally
            {
                // Demo mode is static, so it is left even when an assertion fails; otherwise later
                // tests would run against the demo database.
                await StandardQueryBase.ExitDemoModeAsync();
            }
        }

        [Fact]
        public async Task ARefusedSignInBringsTheUserBackToTheStartupPageAndALockedAccountIsTold()
        {
            await _services.SignInAsync();
            var phone = SwitchOn();
            // The home's first synchronisation ends before the token is revoked.
            ServicesFixture.Synchronised(phone);
            // Only the token strings change: created_at and expires_in are copied from the granted
            // token, and the services refuse "revoked" on the refresh below.
            RemoteQueryBase.AccessTokenInfo = new LoginQueryResponse { access_token = "revoked", refresh_token = "revoked", created_at = RemoteQueryBase.AccessTokenInfo.created_at, expires_in = RemoteQueryBase.AccessTokenInfo.expires_in };

            phone.Do("swipe myShowsFragment_SwipeRefreshLayout down");
            Assert.Contains(Translations("Trakt_LostAuthorizationContent"), phone.DescribeScreen());
            var beforeOk = StandInLog.LastSequence;
            phone.Do("tap android:button1");
            // The startup page opens the sign-in again at once; the services' sign-in grants it.
            Assert.Contains(StandInLog.Since(beforeOk), e => e.Text.Contains("PageView] StartupView"));
            Assert.Contains(StandInLog.Since(beforeOk), e => e.Text.Contains("oauth/authorize"));
            Assert.NotEqual("revoked", RemoteQueryBase.AccessTokenInfo.access_token);

            await _services.SignInAsync();
            // The lock lives in the fixture's shared state, so it is cleared in finally to keep it
            // from reaching later tests.
            _services.State.AccountLocked = true;
            try
            {
                var locked = SwitchOn();
                locked.Do("swipe myShowsFragment_SwipeRefreshLayout down");
                Assert.Contains(Translations("Trakt_AccountLockedContent"), locked.DescribeScreen());
            }
            finally
            {
                _services.State.AccountLocked = false;
            }
        }

        [Fact]
        public async Task ATraktShowOrMovieLinkOpensThatShowOrMovie()
        {
            await _services.SignInAsync();
            var phone = SwitchOn();

            phone.Do("open https://trakt.tv/shows/the-saltmarsh-ledger");

            var show = Assert.IsType<ShowDetailsView>(StandInScreen.TopActivity);
            Assert.Equal("The Saltmarsh Ledger", show.ViewModel.ShowInfo.Title);

            // A movie link: the page knows the movie by its id once loaded (its cast shows).
            phone.Do("open https://trakt.tv/movies/the-velvet-heist-of-ormond-street-2026");
            // The movie page loads in the background, so the test waits until a cast member's name
            // appears in the screen description.
            await ServicesFixture.SettleUntilAsync(phone, () => phone.DescribeScreen().Contains("\"Tomas Brevik\""));
        }

        /// <summary>
        /// ResourceManager.GetString gives null for a key absent from the resources.
        /// </summary>
        private static string Translations(string key) => MIROVIA.i18n.Translations.ResourceManager.GetString(key);
    }
}
