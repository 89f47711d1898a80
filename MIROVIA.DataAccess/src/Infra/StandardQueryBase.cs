using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.DataAccess.InfoOnHomeLocal;
using MIROVIA.DataAccess.Login;
using MIROVIA.Domain;
using MIROVIA.Helpers;

namespace MIROVIA.DataAccess.Infra
{
	public abstract class StandardQueryBase
	{
		protected static readonly AsyncLock _DbQueryLock = new AsyncLock();
		private static readonly Dictionary<string, AsyncLock> AsyncLocksMaps = new Dictionary<string, AsyncLock>();
		protected static Dictionary<string, Dictionary<string, object>> InMemoryCaches = new Dictionary<string, Dictionary<string, object>>();
		/// <summary>Makes sure that Init method has been completed (either by calling Init explicitly or it has run itself when any query was executed.</summary>
		public static async ValueTask EnsureInitAsync()
		{
			// let it run on background thread
			if (!_InitTask.IsCompleted)
				await _InitTask.ConfigureAwait(false);

			var awaitable = HttpQueryBase.EnsureEtagDbInitAsync();
			if (!awaitable.IsCompleted)
				await awaitable.ConfigureAwait(false);
		}

		/// <summary>
		/// Returns an async lock dedicated to the key specified.
		/// The same lock instance is returned for the same key.
		/// </summary>
		protected AsyncLock GetQueryAsyncLock(string key)
		{
			// The first lock returns an existing lock quickly; the second lock repeats the lookup
			// before adding, so two callers racing on the same key still get one shared instance.
			lock (AsyncLocksMaps)
			{
				if (AsyncLocksMaps.TryGetValue(key, out var existingLock))
					return existingLock;
			}

			lock (AsyncLocksMaps)
			{
				if (AsyncLocksMaps.TryGetValue(key, out var lockValue))
					return lockValue;

				lockValue = new AsyncLock();
				AsyncLocksMaps[key] = lockValue;
				return lockValue;
			}
		}

		/// <summary>
		/// Returns a cached dictionary for the type specified. It can hold the in memory results of queries.
		/// It is developer's responsibility to remove data from in memory cache, when data is set/changed.
		/// The in memory cache won't be used in methods that are marked with <see cref="CancellingQueryAttribute"/>
		/// since that method is responsible to update in memory cache as we call it.
		/// </summary>
		protected Dictionary<string, object> GetInMemoryCacheForQuery(System.Type cacheType)
		{
			// Caches are keyed by the short type Name, so two types with the same name in
			// different namespaces share one cache.
			var typeName = cacheType.Name;
			// This lookup runs outside the lock so repeat callers skip locking; the check is
			// repeated inside the lock so only one cache is ever created per type name.
			if (InMemoryCaches.TryGetValue(typeName, out var cache))
				return cache;
			lock (InMemoryCaches)
			{
				if (InMemoryCaches.TryGetValue(typeName, out cache))
					return cache;

				cache = new Dictionary<string, object>();
				InMemoryCaches[typeName] = cache;

				return cache;
			}
		}

		public static void CloseConnection()
		{
			// The old connection is captured before the Lazy is replaced, so later callers get a
			// fresh connection while this one is closed and disposed.
			var connToDispose = DbConnectionAsync;
			ReCreateLazySqLiteAsyncConnection();
			// Close and Dispose are called on the inner connection only, so this is safe even if
			// nothing else still refers to it; a query already running on it will fail.
			connToDispose.GetConnection().Close();
			connToDispose.GetConnection().Dispose();
		}

		/// <summary>Clears the in memory cache for the type of query specified.</summary>
		public static void ClearMemoryCacheForQueryType<T>()
		{
			var typeName = typeof(T).Name;
			lock (InMemoryCaches)
			{
				// A new dictionary replaces the old one instead of clearing it, so callers still
				// holding the previous dictionary keep their entries and no longer affect the
				// shared cache.
				InMemoryCaches[typeName] = new Dictionary<string, object>();
			}
		}

		/// <summary>Clears all in memory caches for all types of queries.</summary>
		public static void ClearMemoryCache()
		{
			lock (InMemoryCaches)
			{
				// The whole map is replaced, so every per-type cache handed out earlier is dropped
				// from the shared map at once.
				InMemoryCaches = new Dictionary<string, Dictionary<string, object>>();
			}
		}

		public static Task ClearAllEtagsAsync()
			=> HttpQueryBase.ClearAsync();

		/// <summary>
		/// Erases *everything* from caches. Memory and Database caches,
		/// ETags and everything else that could be cached in anyway.
		/// App will rebuild them when it will be used next time.
		/// </summary>
		public static async Task ClearAllLocalCacheAsync()
		{
			ClearMemoryCache();
			await HttpQueryBase.ClearAsync();

			// All deletes run in one transaction, so the tables are either all emptied or all left
			// as they were.
			await DbConnectionAsync.RunInTransactionAsync((conn) =>
			{
				conn.DeleteAll<Episode>();
				conn.DeleteAll<ShowInfo>();
				conn.DeleteAll<ShowPeople>();
				conn.DeleteAll<ShowSeason>();
				conn.DeleteAll<UserInfo>();
				conn.DeleteAll<WatchedShowEpisodeInfo>();
				conn.DeleteAll<CollectedShowAssociation>();
				conn.DeleteAll<WatchedShowAssociation>();
				conn.DeleteAll<WatchListShowAssociation>();
				conn.DeleteAll<InfoOnHome>();
				conn.DeleteAll<UserHistoryItem>();
				conn.DeleteAll<EpisodeScreenshot>();
				conn.DeleteAll<UserListItem>();
				conn.DeleteAll<UserList>();
			});
		}

		/// <summary>
		/// Some app developers require to get UPSA guideline 5.1.1v, so we decided to
		/// let user go without any account, if required.
		/// It is in demo mode when he could mess with the app and see the functionality.
		/// </summary>
		public static bool IsDemoMode { get; private set; }

		/// <summary>Goes to demo mode with pre-defined demo DB.</summary>
		public static async Task EnterDemoModeAsync()
		{
			IsDemoMode = true;
			var assembly = typeof(StandardQueryBase).GetTypeInfo().Assembly;
			const string resourceName = "MIROVIA.DataAccess.Demo.LocalCache.Demo.db";
			var pathToDemobase = Path.Combine(DbPath, "LocalCache.Demo.db");

			// Any file with "Demo" in its name, in any letter case, is removed first, including
			// the journal files of an earlier demo database; files that cannot be deleted are
			// skipped silently.
			var filesToClearUp = Directory.GetFiles(DbPath).Where(f => f.IndexOf("Demo", StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
			foreach (var file in filesToClearUp)
				try
				{
					File.Delete(file);
				}
				catch (Exception)
				{
				}

			// Creating the file with FileMode.Create overwrites it even if the delete above
			// failed.
			using (var stream = assembly.GetManifestResourceStream(resourceName))
			using (var destStream = File.Open(pathToDemobase, FileMode.Create))
			{
				await stream.CopyToAsync(destStream);
				await stream.FlushAsync();
				await destStream.FlushAsync();
			}

			// The connection is rebuilt after the file copy, so the next query opens the demo file
			// because IsDemoMode is already true.
			ReCreateLazySqLiteAsyncConnection();
		}

		/// <summary>Leaves the demo mode.</summary>
		public static Task ExitDemoModeAsync()
		{
			IsDemoMode = false;
			// Rebuilding the connection after clearing the flag points later queries back at
			// LocalCache.db.
			ReCreateLazySqLiteAsyncConnection();
			return Task.CompletedTask;
		}

		/// <summary>In real app it will be replaced from the app code.</summary>
		public static void SetAppValues(string pathToDb, Func<HttpMessageHandler> httpMessageHandler, int databaseTimeoutInSeconds, string clientId, string clientSecret, string callBackUrl)
		{
			_DatabaseTimeoutInSeconds = databaseTimeoutInSeconds;
			RemoteQueryBase._HttpMessageHandlerProvider = httpMessageHandler;
			DbPath = pathToDb;
			RemoteQueryBase._ClientId = clientId;
			RemoteQueryBase._ClientSecret = clientSecret;
			LoginQuery.DefaultCallBackUrl = callBackUrl;
		}

		private static readonly TaskCompletionSource<string> _DbpathSetTask = new TaskCompletionSource<string>();
		private static int _DatabaseTimeoutInSeconds;
		private static string _DbPathSettingsKey = "DbPathSettingsKey";

		private static string _DbPath;
		protected static string DbPath
		{
			get
			{
				// When no path is held in memory, it is read back from saved preferences; it stays
				// null if none was ever saved.
				if (string.IsNullOrEmpty(_DbPath))
					_DbPath = Microsoft.Maui.Storage.Preferences.Default.Get<string>(_DbPathSettingsKey, null);
				return _DbPath;
			}
			private set
			{
				_DbPath = value;
				// A null value is kept in memory but is never saved and never completes the path
				// task, so Init keeps waiting.
				if (value == null) return;
				// TrySetResult lets the path be set again later without throwing; Init keeps only
				// the first path given.
				_DbpathSetTask.TrySetResult(value);
				Microsoft.Maui.Storage.Preferences.Default.Set(_DbPathSettingsKey, value);
			}
		}

		public static async Task<string> GetPathToDbAsync(bool extraCleaning)
		{
			// Before the path is handed out, a full WAL checkpoint writes pending log pages into
			// the main file and vacuum compacts it, so the single LocalCache.db file holds all the
			// data.
			if (extraCleaning)
			{
				await DbConnectionAsync.ExecuteScalarAsync<int>("PRAGMA wal_checkpoint(FULL)"); // In case the app is close during the process of commits... 
				await DbConnectionAsync.ExecuteAsync("vacuum"); // In case the app is close during the process of commits...
			}
			// The real file name is returned even in demo mode.
			return Path.Combine(DbPath, "LocalCache.db");
		}

		/// <summary>
		/// The connection is held in a Lazy so it is only opened on first use, after DbPath is
		/// known; swapping the Lazy is how demo mode and CloseConnection point later queries at a
		/// new file.
		/// </summary>
		private static Lazy<SQLiteAsyncConnection> _SqLiteAsyncConnectionLazy = CreateLazySqLiteAsyncConnection();
		private static void ReCreateLazySqLiteAsyncConnection()
		{
			_SqLiteAsyncConnectionLazy = CreateLazySqLiteAsyncConnection();
		}

		private static Lazy<SQLiteAsyncConnection> CreateLazySqLiteAsyncConnection()
			=> new Lazy<SQLiteAsyncConnection>(() =>
			{
				// this is a costly call only during app cold start. Removing it increases init time(to add connection to an asyncConnection) from 238ms to 245ms. 
				using (new PerfMonitor("SQLiteAsyncConnection creation"))
				{
					// The demo flag is read only when the Lazy first builds the connection, so
					// after changing the flag the Lazy must be recreated.
					var s = new SQLiteAsyncConnection(Path.Combine(DbPath,
						IsDemoMode ? "LocalCache.Demo.db" : "LocalCache.db"),
								   SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create |
											SQLiteOpenFlags.FullMutex);

					var c = s.GetConnection();
					// Writers wait up to the configured timeout for a busy database; with a
					// timeout of 0 they fail at once.
					c.BusyTimeout = TimeSpan.FromSeconds(_DatabaseTimeoutInSeconds);
					c.SkipLock = false; // when true, the action fails if the database is locked instead of waiting.
					return s;
				}
			});

		protected static SQLiteAsyncConnection DbConnectionAsync => _SqLiteAsyncConnectionLazy.Value;
		private static readonly AsyncLock _InitAsyncLock = new AsyncLock();
		/// <summary>
		/// The static initializer starts InitAsync as soon as the class is first touched; the
		/// actual schema work stays blocked on the path task above until the path is known.
		/// </summary>
		private static readonly Task _InitTask = InitAsync();

		/// <summary>
		/// Inits the local caching infrastructure: create required tables if don't exist etc.
		/// </summary>
		protected static Task InitAsync()
		{
			// just call init method on a thread pool, since it does init stuff that is 
			// not of a high priority to execute on the UI thread :)
			return Task.Run(async () => { await InitInternalAsync().ConfigureAwait(false); });
		}

		public static Task RecreateAsync() =>
			Task.Run(async () => { await InitInternalAsync(recreate: true).ConfigureAwait(false); });


		protected static async Task InitInternalAsync(bool recreate = false)
		{
			// The init lock stops InitAsync and RecreateAsync from running the upgrade chain at
			// the same time on one database.
			using (await _InitAsyncLock.LockAsync().ConfigureAwait(false))
			using (var pm = new PerfMonitor("StandardQueryBase::InitAsync"))
			{
			// Init waits until SetAppValues has supplied a path, because the connection is opened
			// under DbPath and would otherwise point at a null or stale folder.
			await _DbpathSetTask.Task.ConfigureAwait(false);
			// have to make sure there is an instance of connection open
			var sqLiteConnection = DbConnectionAsync;
			pm.TraceSinceLast("StandardQueryBase : db connection creation");

			// user_version is 0 for a database file that has just been created, which leads into
			// the full-create branch below.
			var versionStr = await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version")
				.ConfigureAwait(false);

			pm.TraceSinceLast("StandardQueryBase : db version read");

			// A stored version of 223 is treated as 23 and written back, so the chain below
			// resumes at the v23->v24 step instead of falling through with no matching branch.
			if (versionStr == "223")
			{
				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=23;").ConfigureAwait(false);
				versionStr = "23";
			}

			// Forcing "0" makes the block below run CreateTablesAsync over every table and then
			// jump straight to 43, so none of the step-by-step upgrades run after a recreate.
			if (recreate) versionStr = "0";


			// delete all and recreate
			if (versionStr == "0")
			{
				// see: https://www.sqlite.org/wal.html
				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA journal_mode = WAL")
					.ConfigureAwait(false);
				pm.TraceSinceLast("StandardQueryBase : WAL mode set");
				// CreateTablesAsync with AllImplicit creates missing tables and adds missing
				// columns to existing ones, which is why later upgrade steps call it again for
				// types that already have tables.
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(Episode),
					typeof(ShowInfo),
					typeof(ShowPeople),
					typeof(ShowSeason),
					typeof(UserInfo),
					typeof(WatchedShowEpisodeInfo),
					typeof(CollectedShowAssociation),
					typeof(WatchedShowAssociation),
					typeof(WatchListShowAssociation),
					typeof(InfoOnHome),
					typeof(TranslationForShow),
					typeof(UserHistoryItem),
					typeof(HiddenItem),
					typeof(ShowImage),
					typeof(EpisodeScreenshot),
					typeof(EpisodeTranslation),
					typeof(Friend),
					typeof(UserListItem),
					typeof(UserList),
					typeof(Rating),
					typeof(LikedComment),
					typeof(ShowSettings),
					typeof(MovieInfo),
					typeof(TranslationForMovie),
					typeof(WatchedMovieAssociation),
					typeof(WatchListMovieAssociation),
					typeof(CollectedMovieAssociation),
					typeof(MovieInfoOnHome),
					typeof(ItemToSetAsSeenOrUnseen),
					typeof(ItemToSetAsHiddenOrNot),
					typeof(PersonalRecommendation),
					typeof(TranslationForShowSeason),
					typeof(ShowStatusChange)
				).ConfigureAwait(false);

				// The v4 and v7 indexes are created here because a fresh database never passes
				// through the "4" and "7" upgrade branches that create them otherwise.
				await CreateV4IndexesAsync(sqLiteConnection).ConfigureAwait(false);
				await CreateV7IndexesAsync(sqLiteConnection).ConfigureAwait(false);

				// The version written here must match the last step of the upgrade chain, or later
				// starts would run upgrades again.
				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=43;")
					.ConfigureAwait(false);
				pm.TraceSinceLast("StandardQueryBase : db schema created fully");
				// Setting 43 here makes every later version check miss, so a fresh database skips
				// all the incremental upgrades.
				versionStr = "43";
			}


			// internal db schema v1->v2
			if (versionStr == "1")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(Episode)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=2;")
					.ConfigureAwait(false);
				versionStr = "2";
			}


			// internal db schema v2->v3 - adds InfoOnHome table
			if (versionStr == "2")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(InfoOnHome)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=3;")
					.ConfigureAwait(false);
				versionStr = "3";
			}

			// internal db schema v3->v4 - adds UserHistoryItems to cache user history
			if (versionStr == "3")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(UserHistoryItem),
					typeof(Friend)
				).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=4;")
					.ConfigureAwait(false);
				versionStr = "4";
			}

			// internal db schema v4->v5 :(
			// "4" - I messed the things up with 4, some users already have 4 and tables are lacking
			if (versionStr == "4")
			{
				await CreateV4IndexesAsync(sqLiteConnection).ConfigureAwait(false);
				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=5;")
					.ConfigureAwait(false);
				versionStr = "5";
			}

			// internal db schema v5->v6
			if (versionStr == "5")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(UserHistoryItem),
					typeof(Friend)
				).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=6;")
					.ConfigureAwait(false);
				versionStr = "6";
			}

			// internal db schema v6->v7
			if (versionStr == "6")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(UserListItem),
					typeof(UserList)
				).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=7;")
					.ConfigureAwait(false);
				versionStr = "7";
			}

			// internal db schema v7->v8
			if (versionStr == "7")
			{
				await CreateV7IndexesAsync(sqLiteConnection).ConfigureAwait(false);
				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=8;")
					.ConfigureAwait(false);
				versionStr = "8";
			}

			// internal db schema v8->v9
			if (versionStr == "8")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(Episode)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=9;")
					.ConfigureAwait(false);
				versionStr = "9";
			}

			// internal db schema v9->v10
			if (versionStr == "9")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(InfoOnHome)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=10;")
					.ConfigureAwait(false);
				versionStr = "10";
			}

			// internal db schema v10->v11
			if (versionStr == "10")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(InfoOnHome)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=11;")
					.ConfigureAwait(false);
				versionStr = "11";
			}

			// internal db schema v11->v12
			if (versionStr == "11")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(Rating)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=12;")
					.ConfigureAwait(false);
				versionStr = "12";
			}

			// internal db schema v12->v13
			if (versionStr == "12")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(LikedComment)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=13;")
					.ConfigureAwait(false);
				versionStr = "13";
			}

			// internal db schema v13->14
			if (versionStr == "13")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(Episode)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=14;")
					.ConfigureAwait(false);
				versionStr = "14";
			}

			// internal db schema v14->v15
			if (versionStr == "14")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(WatchedShowEpisodeInfo), typeof(Episode)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=15;")
					.ConfigureAwait(false);
				versionStr = "15";
			}

			// internal db schema v15->v16
			if (versionStr == "15")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(ShowPeople)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=16;")
					.ConfigureAwait(false);
				versionStr = "16";
			}

			// internal db schema v16->v17
			if (versionStr == "16")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(Episode), typeof(ShowSettings)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=17;")
					.ConfigureAwait(false);
				versionStr = "17";
			}

			// internal db schema v17->v18
			if (versionStr == "17")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(UserHistoryItem)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=18;")
					.ConfigureAwait(false);
				versionStr = "18";
			}

			// internal db schema v18->v19
			if (versionStr == "18")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(ShowInfo)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=19;")
					.ConfigureAwait(false);
				versionStr = "19";
			}

			// internal db schema v19->v20
			if (versionStr == "19")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(UserListItem)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=20;")
					.ConfigureAwait(false);
				versionStr = "20";
			}

			// internal db schema v20->v21
			if (versionStr == "20")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(ShowInfo)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=21;")
					.ConfigureAwait(false);
				versionStr = "21";
			}

			// internal db schema v21->v22
			if (versionStr == "21")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(UserList), typeof(UserListItem)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=22;")
					.ConfigureAwait(false);
				versionStr = "22";
			}

			// internal db schema v22->v23
			if (versionStr == "22")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(UserListItem)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=23;")
					.ConfigureAwait(false);
				versionStr = "23";
			}

			// internal db schema v23->v24
			if (versionStr == "23")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(ShowInfo), typeof(CollectedShowAssociation), typeof(WatchListShowAssociation), typeof(WatchedShowAssociation)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=24;")
					.ConfigureAwait(false);
				versionStr = "24";
			}

			// internal db schema v24->v25
			if (versionStr == "24")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(MovieInfo), typeof(TranslationForMovie), typeof(WatchedMovieAssociation), typeof(WatchListMovieAssociation), typeof(CollectedMovieAssociation)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=25;")
					.ConfigureAwait(false);
				versionStr = "25";
			}

			// internal db schema v25->v26
			if (versionStr == "25")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(MovieInfoOnHome), typeof(WatchedMovieAssociation), typeof(WatchListMovieAssociation), typeof(CollectedMovieAssociation)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=26;")
					.ConfigureAwait(false);
				versionStr = "26";
			}

			// internal db schema v26->v27
			if (versionStr == "26")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(MovieInfoOnHome)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=27;")
					.ConfigureAwait(false);
				versionStr = "27";
			}

			// internal db schema v27->v28
			if (versionStr == "27")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(UserListItem)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=28;")
					.ConfigureAwait(false);
				versionStr = "28";
			}

			// internal db schema v28->v29
			if (versionStr == "28")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(UserListItem)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=29;")
					.ConfigureAwait(false);
				versionStr = "29";
			}

			// internal db schema v29->v30
			if (versionStr == "29")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(UserHistoryItem)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=30;")
					.ConfigureAwait(false);
				versionStr = "30";
			}

			// internal db schema v30->v31
			if (versionStr == "30")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(InfoOnHome)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=31;")
					.ConfigureAwait(false);
				versionStr = "31";
			}

			// internal db schema v31->v32
			if (versionStr == "31")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(HiddenItem)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=32;")
					.ConfigureAwait(false);
				versionStr = "32";
			}

			// internal db schema v32->v33
			if (versionStr == "32")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(HiddenItem)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=33;")
					.ConfigureAwait(false);
				versionStr = "33";
			}

			// internal db schema v33->v34
			if (versionStr == "33")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(ItemToSetAsSeenOrUnseen)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=34;")
					.ConfigureAwait(false);
				versionStr = "34";
			}

			// internal db schema v34->v35
			if (versionStr == "34")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(UserList)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=35;")
					.ConfigureAwait(false);
				versionStr = "35";
			}

			// internal db schema v35->v36
			if (versionStr == "35")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(ItemToSetAsHiddenOrNot), typeof(MovieInfoOnHome)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=36;")
					.ConfigureAwait(false);
				versionStr = "36";
			}

			// internal db schema v36->v37
			if (versionStr == "36")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(PersonalRecommendation), typeof(InfoOnHome), typeof(MovieInfoOnHome)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=37;")
					.ConfigureAwait(false);
				versionStr = "37";
			}

			// internal db schema v37->v38
			if (versionStr == "37")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(InfoOnHome)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=38;")
					.ConfigureAwait(false);
				versionStr = "38";
			}

			// internal db schema v38->v39
			if (versionStr == "38")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(InfoOnHome)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=39;")
					.ConfigureAwait(false);
				versionStr = "39";
			}

			// internal db schema v39->v40
			if (versionStr == "39")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(ShowSeason), typeof(TranslationForShowSeason)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=40;")
					.ConfigureAwait(false);
				versionStr = "40";
			}

			// internal db schema v40/v41->v42
			if (versionStr == "40" || versionStr == "41")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(ShowStatusChange)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=42;")
					.ConfigureAwait(false);
				versionStr = "42";
			}
			// internal db schema v42->v43
			if (versionStr == "42")
			{
				await sqLiteConnection.CreateTablesAsync(CreateFlags.AllImplicit,
					typeof(Episode)).ConfigureAwait(false);

				await sqLiteConnection.ExecuteScalarAsync<string>("PRAGMA user_version=43;")
					.ConfigureAwait(false);
				versionStr = "43";
			}
			// The home query is started without being awaited, so init finishes without waiting
			// for it and any error it throws is not seen here.
			new GetLocalInfoOnHomeQuery().ExecuteLocalAsync().ConfigureAwait(false);// on separate thread
			sqLiteConnection = null;
			}
		}

		private static async Task CreateV4IndexesAsync(SQLiteAsyncConnection sqLiteAsyncConnection)
		{
			// IF NOT EXISTS lets this run both on a fresh database and during the v4 upgrade
			// without failing on an index that is already there.
			await sqLiteAsyncConnection.ExecuteScalarAsync<string>(
					"CREATE INDEX IF NOT EXISTS 'WatchedShowEpisodeInfo_SeasonNumber_EpisodeNumber' on 'WatchedShowEpisodeInfo'('SeasonNumber','EpisodeNumber');").ConfigureAwait(false);

			await sqLiteAsyncConnection.ExecuteScalarAsync<string>(
				"CREATE INDEX IF NOT EXISTS 'Episode_Number_Season' on 'Episode'('Number','Season');").ConfigureAwait(false);
		}

		private static Task CreateV7IndexesAsync(SQLiteAsyncConnection sqLiteAsyncConnection)
		{
			// This index adds ShowId to the v4 index columns; both indexes are kept.
			return sqLiteAsyncConnection.ExecuteScalarAsync<string>(
				"CREATE INDEX IF NOT EXISTS 'WatchedShowEpisodeInfo_SeasonNumber_EpisodeNumber_ShowId' on 'WatchedShowEpisodeInfo'('SeasonNumber','EpisodeNumber','ShowId');");
		}
	}
}
