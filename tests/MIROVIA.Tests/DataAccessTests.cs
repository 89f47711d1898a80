/*
 * Calls the query classes directly against the stub services. The tests cover sign-in and its
 * saved token, the seen-episode queue, friends' history, search, TMDB images, token refresh and
 * loss, checkins, and repair of a corrupted local cache. The token in
 * RemoteQueryBase.AccessTokenInfo and the TraktAuthorizationLost event are static and shared by
 * every test. The handler on that event, an active checkin and demo mode are each undone in
 * finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Checkin;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Login;
using MIROVIA.DataAccess.Search;
using MIROVIA.DataAccess.Show;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using SQLite;
using Xunit;

namespace MIROVIA.Tests
{
    /// <summary>The query classes against stubs/Services, as the app's screens call them.</summary>
    [Collection("services")]
    public class DataAccessTests
    {
        private readonly ServicesFixture _services;

        public DataAccessTests(ServicesFixture services)
        {
            _services = services;
        }

        [Fact]
        public async Task SignInExchangesTheCodeAndTheTokenSurvivesARestart()
        {
            await _services.SignInAsync();
            var token = RemoteQueryBase.AccessTokenInfo.access_token;

            // Clearing the in-memory token makes TryConnectOffline load it again, and the equality
            // shows it came back from storage unchanged.
            RemoteQueryBase.AccessTokenInfo = null;
            Assert.True(LoginQuery.TryConnectOffline());
            Assert.Equal(token, RemoteQueryBase.AccessTokenInfo.access_token);

            // A code the services never granted ends in NotAuthorizedByTraktException.
            await Assert.ThrowsAsync<NotAuthorizedByTraktException>(() => new LoginQuery("not-a-granted-code", ServicesFixture.CallbackUrl).ExecuteAsync());
        }

        [Fact]
        public async Task AnEpisodeMarkedSeenReachesTheHistory()
        {
            await _services.SignInAsync();
            await _services.OnlyWatchedElsewhereAsync("1002");
            // Queues the play of show 1002, season 1 episode 2, timed an hour ago; the next query
            // sends the queue, and its Result of 1 is the count the assertion expects.
            await new PrepareToggleEpisodeWatchedInfoQuery("1002", 2, 1, "10020102", true, false, DateTime.UtcNow.AddHours(-1)).ExecuteAsync();
            var sent = await new ProcessItemsToBeSetAsSeenQuery().ExecuteAsync();

            // DisableReadFromCache makes the history come from the services rather than from an
            // earlier cached read.
            var history = await new GetUserEpisodeHistoryQuery(AvailableLanguages.English) { DisableReadFromCache = true }.ExecuteAsync();

            Assert.Equal(1, sent.Result);
            var item = Assert.Single(history.Results, h => h.EpisodeId == "10020102");
            Assert.Equal(2, item.Number);

            // The same episode number of another show marked not seen leaves this show's play queued.
            await new PrepareToggleEpisodeWatchedInfoQuery("1002", 3, 1, "10020103", true, false, DateTime.UtcNow.AddHours(-1)).ExecuteAsync();
            await new PrepareToggleEpisodeWatchedInfoQuery("1001", 3, 1, "10010103", false, false, null).ExecuteAsync();
            // One pass sends whatever is still queued; had the unseen mark for show 1001 removed
            // show 1002's episode 3, 10020103 would be missing from the history.
            await new ProcessItemsToBeSetAsSeenQuery().ExecuteAsync();
            history = await new GetUserEpisodeHistoryQuery(AvailableLanguages.English) { DisableReadFromCache = true }.ExecuteAsync();
            Assert.Contains(history.Results, h => h.EpisodeId == "10020103");
        }

        [Fact]
        public async Task AFollowedUsersHistoryIsReadInTheDataLanguage()
        {
            await _services.SignInAsync();
            // First() needs the services to list at least one followed user for the signed-in
            // account.
            var friend = (await new GetFollowedUsersQuery().ExecuteAsync()).First();

            var history = await new GetFriendHistoryQuery(friend.Username, true, AvailableLanguages.French).ExecuteAsync();

            Assert.NotEmpty(history.Results);
            Assert.All(history.Results, h => Assert.Equal(friend.Username, h.UserId));
        }

        [Fact]
        public async Task SearchFindsShowsByTitleWithTheirPagination()
        {
            var page = await new PerformShowSearchQuery("saltmarsh", null, null, null, null).ExecuteAsync();

            Assert.Equal("The Saltmarsh Ledger", Assert.Single(page.Results).Title);
            Assert.Equal(1, page.PaginationInfo.TotalNumberOfItems);
        }

        [Fact]
        public async Task TmdbShowDetailsGiveTheShowsImages()
        {
            var images = await new GetShowDetailsFromTmdbQuery("81001", "71001", false).ExecuteAsync(CancellationToken.None);

            Assert.Contains(images, i => i.Origin == ShowImageOrigin.TmDb && i.Type == ShowImageType.TvPoster);
        }

        [Fact]
        public async Task AnExpiringTokenIsRefreshedAndARefusedOneLosesTheSignIn()
        {
            await _services.SignInAsync();
            var old = RemoteQueryBase.AccessTokenInfo;
            // Created 89 days ago with a 90-day lifetime (7,776,000 seconds), the token has one
            // day left, and the next query must replace it, as the NotEqual below requires.
            old.created_at = (int)DateTimeOffset.UtcNow.AddDays(-89).ToUnixTimeSeconds();
            old.expires_in = (int)TimeSpan.FromDays(90).TotalSeconds;

            await new GetUserInfoQuery { DisableReadFromCache = true }.ExecuteAsync();
            Assert.NotEqual(old.access_token, RemoteQueryBase.AccessTokenInfo.access_token);

            var lost = 0;
            // Counts raises of the static event; the handler is removed in finally so it stays off
            // later tests.
            EventHandler onLost = (s, e) => lost++;
            RemoteQueryBase.TraktAuthorizationLost += onLost;
            try
            {
                // This token is fresh (created now, 7,776,000 seconds); the services refuse it, so
                // the query throws and the event must be raised exactly once.
                RemoteQueryBase.AccessTokenInfo = new LoginQueryResponse { access_token = "revoked", refresh_token = "revoked", created_at = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(), expires_in = 7776000 };
                await Assert.ThrowsAsync<NotAuthorizedByTraktException>(() => new GetUserInfoQuery { DisableReadFromCache = true }.ExecuteAsync());
                Assert.Equal(1, lost);
            }
            finally
            {
                RemoteQueryBase.TraktAuthorizationLost -= onLost;
            }
        }

        [Fact]
        public async Task ASecondCheckinMeetsTheActiveOne()
        {
            await _services.SignInAsync();
            // Clearing the stub user's current item lets the first checkin start, whatever earlier
            // tests left.
            _services.State.Me.Watching = null;
            await new CheckinMediaItemQuery("10010101", "", new UserSocialNetwork[0], MediaItemType.Episode).ExecuteAsync();
            try
            {
                await Assert.ThrowsAsync<AlreadyOneActiveCheckinException>(() => new CheckinMediaItemQuery("10010102", "", new UserSocialNetwork[0], MediaItemType.Show).ExecuteAsync());
            }
            finally
            {
                await new DeleteActiveCheckinQuery().ExecuteAsync();
            }
        }

        [Fact]
        public async Task ALocalQueryThatMeetsACorruptedCacheFileRunsTheRepairAndEnds()
        {
            // The demo cache is the file the app opens next: the start's set-up of the user's cache ends first.
            await StandardQueryBase.EnsureInitAsync();
            await StandardQueryBase.EnterDemoModeAsync();
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LocalCache.Demo.db");
            // An earlier demo run's connection to the file stays open in sqlite-net's pool: closed, so the app opens this one.
            Func<Task> closeDemoCache = () => new SQLiteAsyncConnection(file, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex).CloseAsync();
            try
            {
                await closeDemoCache();
                // That file: a pending play whose row claims a record header longer than the row, and a dropped table's free pages.
                File.Delete(file);
                int page;
                using (var corrupted = new SQLiteConnection(file))
                {
                    corrupted.CreateTable<ItemToSetAsSeenOrUnseen>();
                    corrupted.Insert(new ItemToSetAsSeenOrUnseen { ShowId = "1002", EpisodeId = "10020102", EpisodeNumber = 2, SeasonNumber = 1 });
                    // Filling and dropping a 20000-byte table leaves free pages in the file, which
                    // the repair's VACUUM is expected to remove.
                    corrupted.Execute("CREATE TABLE Dropped AS SELECT zeroblob(20000) AS Data");
                    corrupted.Execute("DROP TABLE Dropped");
                    // rootpage counts pages from 1 and page 1 starts at byte 0, so (rootpage - 1)
                    // * page_size is the byte offset of the table's page; rootpage 2 with
                    // 4096-byte pages gives 4096.
                    page = (corrupted.ExecuteScalar<int>("SELECT rootpage FROM sqlite_master WHERE name = 'ItemToSetAsSeenOrUnseen'") - 1) * corrupted.ExecuteScalar<int>("PRAGMA page_size");
                }
                // The page's one cell: its payload size, its row id, then the record's header size.
                using (var bytes = File.Open(file, FileMode.Open))
                {
                    // A leaf table page has an 8-byte header, so its cell pointer array starts at
                    // offset 8.
                    bytes.Position = page + 8;
                    // The first pointer is read big-endian and counts from the page start; the +2
                    // then steps over the payload size and row id varints, taking each as one
                    // byte.
                    bytes.Position = page + (bytes.ReadByte() << 8 | bytes.ReadByte()) + 2;
                    // Written as a one-byte varint, so the rest of the cell keeps its bytes.
                    bytes.WriteByte(0x7F);
                }

                // Marking an episode seen first deletes its pending plays locally: sqlite-net reports the corrupt row there (its plain reads stop without an error).
                var marking = new PrepareToggleEpisodeWatchedInfoQuery("1002", 2, 1, "10020102", true, false, DateTime.UtcNow).ExecuteAsync();

                // If marking hangs, WhenAny returns the 20-second delay instead and Assert.Same
                // fails rather than blocking the run.
                Assert.Same(marking, await Task.WhenAny(marking, Task.Delay(TimeSpan.FromSeconds(20))));
                // Awaiting the faulted task again rethrows its SQLiteException, whose Result must
                // be Corrupt.
                Assert.Equal(SQLite3.Result.Corrupt, (await Assert.ThrowsAsync<SQLiteException>(() => marking)).Result);
                // The repair's VACUUM ran (no free page left); it can't mend that row, so the retry throws.
                using var repaired = new SQLiteConnection(file);
                Assert.Equal(0, repaired.ExecuteScalar<int>("PRAGMA freelist_count"));
            }
            finally
            {
                // Demo mode is left first, then the pooled connection to the demo file is closed
                // so a later demo run opens the file afresh.
                await StandardQueryBase.ExitDemoModeAsync();
                await closeDemoCache();
            }
        }
    }
}
