/*
 * Fetches a show's seasons, optionally with episodes, from the remote shows/{id}/seasons endpoint,
 * caches them in SQLite, and offers static readers over that cache for season lists, calendars,
 * unwatched counts and episode notification data. The instance path runs through three overrides.
 * ExecuteRemoteAsync maps the remote DTOs, SaveLocalAsync replaces the show's cached seasons and
 * episodes in one transaction, and ExecuteLocalAsync rebuilds seasons from the cache and overlays
 * translations for non-English languages. The static readers share DbConnectionAsync, and many of
 * them serialize through _DbQueryLock. In the queries that report IsSeen, watched state comes from
 * a left join on WatchedShowEpisodeInfo by show, season and episode number.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

using SQLite;

using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Helpers;

namespace MIROVIA.DataAccess.Season
{
    using Episode = MIROVIA.Domain.Episode;

    /// <summary>
    /// The fields below fix the show, the data language and whether episodes are wanted for the
    /// lifetime of one query instance.
    /// </summary>
    public class GetShowSeasonsQuery : StandardQueryBase<List<ShowSeason>>
    {
        /// <summary>
        /// Used as given both in the request path and as the ShowId filter for cache reads and the
        /// delete in EpisodeToSave, so the remote id and the cached ShowId have to be the same
        /// string.
        /// </summary>
        private readonly string _showId;
        private readonly bool _includeEpisodes;
        private readonly AvailableLanguages _dataLanguage;

        public GetShowSeasonsQuery(string traktOrTvdbId, AvailableLanguages dataLanguage, bool includeEpisodes)
        {
            // Whatever value is sent, ExecuteRemoteAsync drops any season that comes back with a
            // null episodes list.
            GetParameters.Add("extended", includeEpisodes ? "full,episodes" : "full");
            NeedAConnectedUser = false;
            _showId = traktOrTvdbId;
            _includeEpisodes = includeEpisodes;
            _dataLanguage = dataLanguage;
        }

        /// <summary>
        /// The id is interpolated as-is, without escaping.
        /// </summary>
        protected override string UriSuffix => $"shows/{_showId}/seasons";

        /// <summary>
        /// Maps the remote list to domain seasons, passing each one the running count of episodes
        /// in the earlier kept seasons as its offset. Example: seasons returned with 10, 0 and 8
        /// episodes get offsets 0, 10 and 10. The order used is the order of the remote list, not
        /// the season number.
        /// </summary>
        protected override async Task<List<ShowSeason>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            List<ShowSeasonDTO> _shows = await ExecuteGetAsync<List<ShowSeasonDTO>>(cancellationToken).ConfigureAwait(false);
            // Under ETag management, a not-modified reply yields null, which differs from the
            // empty list returned for a null body just below.
            if (IsNotModified && !DisableEtagManagement)
            {
                return null;
            }

            // A null DTO list maps to an empty list, so this method returns null only in the
            // not-modified case.
            if (_shows == null)
            {
                return new List<ShowSeason>(0);
            }

            List<ShowSeason> seasons = new List<ShowSeason>(_shows.Count);
            int cumulativeEpisodeOffset = 0;
            // Seasons with a null episodes list are skipped entirely: they are absent from the
            // result and add nothing to the offset.
            foreach (var season in _shows.Where(s => s.episodes != null))
            {
                ShowSeason r = season.ToShowSeason(_showId, cumulativeEpisodeOffset);
                // r.Episodes is read for its count, so ToShowSeason has to return a non-null
                // Episodes list. SaveLocalAsync later flattens these same lists.
                cumulativeEpisodeOffset += r.Episodes.Count;
                seasons.Add(r);
            }

            return seasons;
        }


        /// <summary>
        /// Rebuilds the seasons from the cache, highest season number first, applies per-season
        /// translations and, when requested, attaches each season's episodes with their watched
        /// state. It returns null when the show has no cached season rows, even if episode rows
        /// exist for it.
        /// </summary>
        protected override async Task<List<ShowSeason>> ExecuteLocalAsync()
        {
            // English is treated as the base language: its seasons and episodes are read without
            // touching any translation table.
            bool defaultLanguage = _dataLanguage == AvailableLanguages.English;

            List<ShowSeason> returnedSeasons = await DbConnectionAsync.Table<ShowSeason>().Where(se => se.ShowId == _showId).OrderByDescending(se => se.Number).ToListAsync().ConfigureAwait(false);


            if (!defaultLanguage)
            {
                string _targetLanguageCode;
                // Maps the language to the code stored in TranslationForShowSeason.Language.
                // Brazil and Portuguese share "pt", and any unlisted value falls back to "en".
                switch (_dataLanguage)
                {
                    case AvailableLanguages.French:
                        _targetLanguageCode = "fr";
                        break;
                    case AvailableLanguages.Spanish:
                        _targetLanguageCode = "es";
                        break;
                    case AvailableLanguages.Brazil:
                        _targetLanguageCode = "pt";
                        break;
                    case AvailableLanguages.Portuguese:
                        _targetLanguageCode = "pt";
                        break;
                    case AvailableLanguages.English:
                        _targetLanguageCode = "en";
                        break;
                    default:
                        _targetLanguageCode = "en";
                        break;
                }

                List<TranslationForShowSeason> seasonsTranlations =
                    await DbConnectionAsync.Table<TranslationForShowSeason>().Where(se => se.ShowId == _showId).Where(se => se.Language == _targetLanguageCode).ToListAsync().ConfigureAwait(false);

                // Only seasons with a matching translation row change, and only fields whose
                // translation is non-empty are replaced. For example, a row with a Title and an
                // empty Overview changes the title and keeps the base overview. If several rows
                // share a season number, FirstOrDefault takes the first one returned.
                foreach (ShowSeason showSeason in returnedSeasons)
                {
                    TranslationForShowSeason translation = seasonsTranlations.FirstOrDefault(s => s.SeasonNumber == showSeason.Number);
                    if (translation != null)
                    {
                        showSeason.Overview = string.IsNullOrEmpty(translation.Overview) ? showSeason.Overview : translation.Overview;
                        showSeason.Title = string.IsNullOrEmpty(translation.Title) ? showSeason.Title : translation.Title;
                    }
                }
            }

            if (_includeEpisodes)
            {
                // Column list shared by both episode queries; each branch appends its own IsSeen,
                // Title and Overview expressions so the translated branch can substitute the title
                // and overview.
                string sqlCommand = " ep.ShowId,ep.Season,ep.Number,ep.runtime, ep.Overview,ep.Title,ep.Rating,ep.Votes,ep.FirstAired,ep.TvDbid,ep.tmdbid,ep.id,ep.AbsoluteNumber, wi.NumberOfPlays ";
                List<Episode> episodes;
                if (defaultLanguage)
                {
                    // IsSeen is 1 when a WatchedShowEpisodeInfo row matches on show, season and
                    // episode number, and 0 when the left join finds none; NumberOfPlays is then
                    // NULL.
                    episodes = await DbConnectionAsync.QueryAsync<Episode>("SELECT " + sqlCommand +
                            ", (wi.Id IS NOT NULL) AS IsSeen, ep.Title, ep.Overview  FROM Episode ep " +
                            " LEFT JOIN WatchedShowEpisodeInfo wi on wi.EpisodeNumber=ep.Number and wi.SeasonNumber=ep.Season and wi.ShowId=ep.ShowId " +
                            " WHERE ep.ShowId = ?", _showId).ConfigureAwait(false);
                }
                else
                {
                    // The CASE expressions use the EpisodeTranslation row joined by episode Id and
                    // fall back to the base title or overview only where the translated column is
                    // NULL. The Select then replaces Title and Overview from OverviewTranslated
                    // and TitleTranslated when those are non-empty, and the rows are returned
                    // typed as Episode.
                    episodes =
                        (await
                            DbConnectionAsync.QueryAsync<EpisodeTranslated>("SELECT " + sqlCommand +
                                                                            ", (CASE WHEN et.Title IS NULL THEN ep.Title ELSE et.Title END ) as Title,  (CASE WHEN et.Overview IS NULL THEN ep.Overview ELSE et.Overview END ) as Overview,   (wi.Id IS NOT NULL) AS IsSeen  FROM Episode ep " +
                                                                            "LEFT JOIN EpisodeTranslation et on et.Id=ep.Id  LEFT JOIN WatchedShowEpisodeInfo wi on wi.EpisodeNumber=ep.Number and wi.SeasonNumber=ep.Season and wi.ShowId=ep.ShowId " +
                                                                            " WHERE ep.ShowId = ?", _showId).ConfigureAwait(false))
                        .Select(ep =>
                                {
                                    if (!string.IsNullOrEmpty(ep.OverviewTranslated))
                                        ep.Overview = ep.OverviewTranslated;

                                    if (!string.IsNullOrEmpty(ep.TitleTranslated))
                                        ep.Title = ep.TitleTranslated;

                                    return ep;
                                }).ToList<Episode>();
                }

                // Episodes are bucketed by season number and sorted by number, highest first. An
                // episode whose season has no cached ShowSeason row is attached nowhere, and a
                // season with no episodes gets an empty list.
                foreach (ShowSeason season in returnedSeasons)
                {
                    season.Episodes = episodes.Where(ep => ep.Season == season.Number).OrderByDescending(e => e.Number).ToList();

                }
            }


            // An empty season list becomes null rather than an empty list.
            return returnedSeasons.Any() ? returnedSeasons : null;
        }

        /// <summary>
        /// Replaces the show's whole cached season and episode set. Episodes from all seasons are
        /// flattened and deduplicated with ModelBaseWithIdEqualityComparer, and seasons are
        /// deduplicated by Id. Every season in toSave needs a non-null Episodes list, because
        /// SelectMany throws on a null inner sequence.
        /// </summary>
        protected override async Task SaveLocalAsync(List<ShowSeason> toSave)
        {
            EpisodeToSave episodeToSave = new EpisodeToSave()
                                          {
                                              _showId = _showId,
                                              epToSave =
                                                  toSave.SelectMany(se => se.Episodes)
                                                  .Distinct(ModelBaseWithIdEqualityComparer.Instance).ToList(),
                                              seasonToSave =
                                                  toSave.Distinct(new BasicItemEqualityComparer<ShowSeason>(s => s.Id))
                                                  .ToList()
                                          };




            // Both branches run the same delete-then-insert inside one transaction, so an
            // exception rolls back and leaves the previous cached rows. The first branch goes
            // through the async connection; the second blocks the current thread while holding the
            // connection's lock.
            if (NoNeedToDezerializeOnASeparateThread)
            {
                await DbConnectionAsync.RunInTransactionAsync(episodeToSave.ToSaveFunctionExpensive).ConfigureAwait(false);
            }
            else
            {
                // Holding conn.Lock() for the whole transaction keeps other users of the same
                // connection from interleaving statements with the delete and inserts.
                SQLiteConnectionWithLock conn = DbConnectionAsync.GetConnection();
                using (conn.Lock())
                {
                    conn.RunInTransaction(() => episodeToSave.ToSaveFunctionExpensive(conn));
                }
            }
        }

        /// <summary>
        /// Under _DbQueryLock, loads a show's seasons highest number first and attaches episodes
        /// carrying IsSeen, LastWatchedAt and NumberOfPlays from the watched-info join. Outside the
        /// lock, it overlays season translations unless ignoreTranslations is set. It returns null
        /// when no season rows are cached.
        /// </summary>
        public static async Task<List<ShowSeason>> GetSeasonsWithEpisodesSeenAsync(string showId, bool ignoreTranslations, AvailableLanguages dataLanguage)
        {
            List<ShowSeason> returnedSeasons;
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                List<ShowSeason> seasons = await DbConnectionAsync.Table<ShowSeason>().Where(se => se.ShowId == showId).OrderByDescending(s => s.Number).ToListAsync().ConfigureAwait(false);

                string sqlCommand = " ep.ShowId,ep.AbsoluteNumber,ep.Runtime, ep.Season,ep.Number,ep.Overview,ep.Title,ep.Rating,ep.Votes,ep.FirstAired,ep.TvDbid,ep.tmdbid,ep.id,(wi.Id IS NOT NULL) AS IsSeen, wi.LastWatchedAt, wi.NumberOfPlays  ";
                List<EpisodeWithWatchedAt> episodes;
                if (ignoreTranslations)
                {
                    episodes = await DbConnectionAsync.QueryAsync<EpisodeWithWatchedAt>("SELECT " + sqlCommand +
                            ", ep.Overview  FROM Episode ep " +
                            " LEFT JOIN WatchedShowEpisodeInfo wi on wi.EpisodeNumber=ep.Number and wi.SeasonNumber=ep.Season and wi.ShowId=ep.ShowId " +
                            " WHERE ep.ShowId = ?", showId).ConfigureAwait(false);
                }
                else
                {
                    // Episode titles and overviews come from the EpisodeTranslation row with the
                    // same episode Id where those columns are non-NULL, otherwise from Episode.
                    episodes = await DbConnectionAsync.QueryAsync<EpisodeWithWatchedAt>("SELECT " + sqlCommand +
                            ", (CASE WHEN et.Title IS NULL THEN ep.Title ELSE et.Title END ) as Title ,(CASE WHEN et.Overview IS NULL THEN ep.Overview ELSE et.Overview END ) as Overview  FROM Episode ep " +
                            "LEFT JOIN EpisodeTranslation et on et.Id=ep.Id  LEFT JOIN WatchedShowEpisodeInfo wi on wi.EpisodeNumber=ep.Number and wi.SeasonNumber=ep.Season and wi.ShowId=ep.ShowId " +
                            " WHERE ep.ShowId = ?", showId).ConfigureAwait(false);
                }

                foreach (ShowSeason season in seasons)
                {
                    // The cast assignment copies LastWatchedAt, as read through
                    // EpisodeWithWatchedAt, into the member reached through Episode. It differs
                    // from a self-assignment only when the derived type declares its own
                    // LastWatchedAt that hides the base one.
                    season.Episodes = episodes.Where(ep => ep.Season == season.Number)
                                              .OrderByDescending(e => e.Number)
                                              .Select<EpisodeWithWatchedAt, Episode>(e =>
                                                      {
                                                          ((Episode)e).LastWatchedAt = e.LastWatchedAt;
                                                          return e;
                                                      }).ToList();
                }

                returnedSeasons = seasons.Any() ? seasons : null;
            }

            // Season translations are applied after the lock is released. The null check also
            // keeps the translation loop from running for a show with no cached seasons.
            if (ignoreTranslations || returnedSeasons == null)
            {
                return returnedSeasons;
            }

            string _targetLanguageCode;
            // Same mapping as in ExecuteLocalAsync. Here English is not excluded beforehand, so
            // English seasons are also looked up under "en" in the translation table.
            switch (dataLanguage)
            {
                case AvailableLanguages.French:
                    _targetLanguageCode = "fr";
                    break;
                case AvailableLanguages.Spanish:
                    _targetLanguageCode = "es";
                    break;
                case AvailableLanguages.Brazil:
                    _targetLanguageCode = "pt";
                    break;
                case AvailableLanguages.Portuguese:
                    _targetLanguageCode = "pt";
                    break;
                case AvailableLanguages.English:
                    _targetLanguageCode = "en";
                    break;
                default:
                    _targetLanguageCode = "en";
                    break;
            }

            List<TranslationForShowSeason> seasonsTranlations =
                await DbConnectionAsync.Table<TranslationForShowSeason>().Where(se => se.ShowId == showId).Where(se => se.Language == _targetLanguageCode).ToListAsync().ConfigureAwait(false);

            foreach (ShowSeason showSeason in returnedSeasons)
            {
                TranslationForShowSeason translation = seasonsTranlations.FirstOrDefault(s => s.SeasonNumber == showSeason.Number);
                if (translation != null)
                {
                    showSeason.Overview = string.IsNullOrEmpty(translation.Overview) ? showSeason.Overview : translation.Overview;
                    showSeason.Title = string.IsNullOrEmpty(translation.Title) ? showSeason.Title : translation.Title;
                }
            }

            return returnedSeasons;
        }

        /// <summary>
        /// Row shape for the counting query, holding the ShowId and the count aliased as
        /// EpisodeLeft.
        /// </summary>
        internal class EpisodeLeftByShow
        {
            public string ShowId { get; set; }
            public int? EpisodeLeft { get; set; }
        }

        /// <summary>
        /// Counts, per show, episodes that have aired, are not watched and whose season is not
        /// hidden. "Aired" compares FirstAired with the current time in ticks: Unix seconds plus
        /// 62135596800 (the offset between the Unix epoch and the start of .NET ticks), times
        /// 10,000,000. At Unix time 0 that gives 621,355,968,000,000,000. A show with nothing left
        /// produces no row rather than a zero count.
        /// </summary>
        internal static async Task<List<EpisodeLeftByShow>> GetAllEpisodeLeftByShow(bool useSpecialEpisodes,string showId=null)
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                // Episodes with a NULL FirstAired are never counted. A season is hidden when a
                // HiddenItem row has IsSeason = 1 and a TraktId equal to the ShowSeason Id. With
                // useSpecialEpisodes false, season 0 is excluded.
                string query = @"   SELECT e.ShowId,count(*) as EpisodeLeft
                                       FROM Episode e
                                   LEFT JOIN WatchedShowEpisodeInfo we ON we.ShowId = e.ShowId and e.Number = we.EpisodeNumber AND we.SeasonNumber = e.Season
                                       LEFT JOIN ShowSeason ss ON ss.ShowId = e.ShowId AND ss.Number = e.Season
                                       LEFT JOIN HiddenItem hi ON hi.TraktId = ss.Id AND hi.IsSeason = 1
                                       WHERE we.Id IS NULL and e.FirstAired is not null and e.FirstAired <=((strftime('%s','now')+ 62135596800)*10000000) AND hi.Id IS NULL
                                  " + (useSpecialEpisodes ? string.Empty : " AND e.Season >0 ") +
                              (string.IsNullOrEmpty(showId) ? string.Empty : " AND e.ShowId=?") + " GROUP BY e.ShowId ";

                // The ShowId placeholder is added only when showId is non-empty, so the argument
                // array is built with the same test to keep placeholders and values aligned.
                object[] args = string.IsNullOrEmpty(showId) ? new object[0] : new object[] { showId };

                return await DbConnectionAsync.QueryAsync<EpisodeLeftByShow>(query, args).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns the stored season rows for the show, with no episodes loaded from the Episode
        /// table and no ordering applied.
        /// </summary>
        internal static async Task<List<ShowSeason>> GetAllShowsSeasonsFromCacheForShowAsync(string showId)
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                return await DbConnectionAsync.Table<ShowSeason>().Where(e => e.ShowId == showId).ToListAsync().ConfigureAwait(false);

            }
        }


        /// <summary>
        /// Runs the same query as GetAllShowsSeasonsFromCacheForShowAsync but is public.
        /// </summary>
        public static async Task<List<ShowSeason>> GetAllShowsSeasonsWithoutEpisodesFromCacheForShowAsync(string showId)
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                return await DbConnectionAsync.Table<ShowSeason>().Where(e => e.ShowId == showId).ToListAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Every cached season of every show, unordered.
        /// </summary>
        internal static async Task<List<ShowSeason>> GetAllShowsSeasonsFromCacheAsync()
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                return await DbConnectionAsync.Table<ShowSeason>().ToListAsync().ConfigureAwait(false);
            }
        }

        public static async Task<List<ShowsLastReleasedSeason>> GetShowsLastReleaseSeasons()
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                // MAX returns each show's highest season with an air date, and ORDER BY then
                // sorts the result rows.
                string query = "SELECT e.ShowId,MAX(e.Season) as Season FROM Episode e JOIN InfoOnHome i on i.Id=e.ShowId WHERE e.FirstAired IS NOT NULL GROUP BY e.ShowId ORDER BY Season DESC";
                // The inner join keeps only shows that have an InfoOnHome row, and episodes
                // without an air date do not count toward a show's latest season.
                return await DbConnectionAsync.QueryAsync<ShowsLastReleasedSeason>(query).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Builds calendar rows, without overviews, for shows with an InfoOnHome row, sorted by air
        /// ticks and then episode number. The flags add SQL fragments for dropping season 0,
        /// filtering hidden shows and keeping only unwatched episodes. Hidden filtering needs both
        /// the HiddenItem join and the WHERE test on hi.Origin, so each is added under the same
        /// getHiddenShowToo check.
        /// </summary>
        public static async Task<List<Episode>> GetCalendarEpisodesFromCacheWithouOverviewAsync(AvailableLanguages dataLanguage, bool doNotGetAlreadySeen, bool getHiddenShowToo, bool hideAndIgnoreSpecialEpisodes)
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                bool defaultLanguage = dataLanguage == AvailableLanguages.English;

                List<Episode> returnedSeasons;

                string queryFields = "e.ShowId, e.Season,e.Number,e.Title,e.FirstAired,e.TvDbid,e.TmdbId,e.Id,e.AbsoluteNumber, ";
                if (defaultLanguage)
                {
                    returnedSeasons= await DbConnectionAsync.QueryAsync<Episode>("SELECT " + queryFields +
                            " (wi.Id IS NOT NULL) AS IsSeen  FROM Episode e " +
                            " LEFT JOIN WatchedShowEpisodeInfo wi on wi.EpisodeNumber=e.Number and wi.SeasonNumber = e.Season and wi.ShowId=e.ShowId " +
                            " JOIN InfoOnHome i ON i.Id=e.ShowId "+
                            (getHiddenShowToo ? string.Empty : " LEFT JOIN HiddenItem hi ON hi.TraktId = e.ShowId AND hi.Origin =4") +
                            " WHERE  e.FirstAired IS NOT NULL " + (hideAndIgnoreSpecialEpisodes ? " AND e.Season > 0 " : string.Empty)  +
                            (getHiddenShowToo ? string.Empty : "  AND i.IsHidden = 0 AND hi.Origin IS NULL ")+
                            (doNotGetAlreadySeen ? " AND wi.Id IS NULL " : string.Empty) +
                            " ORDER BY e.FirstAired ASC, e.Number ASC").ConfigureAwait(false);
                    
                }
                else
                {
                    // In this branch the title comes from EpisodeTranslation, falling back to the
                    // base title where no translation row exists.
                    string translatedQueryFields = "e.ShowId, e.Season,e.Number, (CASE WHEN et.Title IS NULL THEN e.Title ELSE et.Title END ) as Title,e.FirstAired,e.TvDbid,e.TmdbId,e.Id,e.AbsoluteNumber, ";
                    // Applies the same filters as the English branch, plus the EpisodeTranslation
                    // join by episode Id.
                    returnedSeasons = await DbConnectionAsync.QueryAsync<Episode>("SELECT " + translatedQueryFields +
                                                                            " (wi.Id IS NOT NULL) AS IsSeen   FROM Episode e " +
                                                                            "  LEFT JOIN WatchedShowEpisodeInfo wi on wi.EpisodeNumber=e.Number AND wi.SeasonNumber = e.Season and wi.ShowId=e.ShowId "+
                                                                            " LEFT JOIN EpisodeTranslation et on et.Id=e.Id "+
                                                                            " JOIN InfoOnHome i ON i.Id=e.ShowId "+
                                                                            (getHiddenShowToo ? string.Empty : " LEFT JOIN HiddenItem hi ON hi.TraktId = e.ShowId AND hi.Origin = 4") +
                                                                            " WHERE  e.FirstAired IS NOT NULL " + (hideAndIgnoreSpecialEpisodes ? " AND e.Season > 0 " : string.Empty) +
                                                                            (getHiddenShowToo ? string.Empty : "  AND i.IsHidden = 0 AND hi.Origin IS NULL ") +
                                                                            (doNotGetAlreadySeen ? " AND wi.Id IS NULL " : string.Empty) +
                                                                            " ORDER BY e.FirstAired ASC, e.Number ASC ").ConfigureAwait(false);

                }

                return returnedSeasons;

            }
        }


        /// <summary>
        /// Unless loadFullList is set, limits episodes to a window from 465 days before to 365 days
        /// after the start of the current day, converted to ticks as elsewhere in this class.
        /// English reads only the listed columns, including UpdatedAt. Other languages select every
        /// Episode column plus the translated title and overview, then prefer non-empty
        /// translations in memory. Hiding relies only on InfoOnHome.IsHidden; no HiddenItem join is
        /// used.
        /// </summary>
        public static async Task<List<Episode>> GetCalendarEpisodesFromCacheAsync(AvailableLanguages dataLanguage, bool doNotGetAlreadySeen, bool getHiddenShowToo,bool loadFullList, bool hideAndIgnoreSpecialEpisodes)
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                bool defaultLanguage = dataLanguage == AvailableLanguages.English;

                List<Episode> returnedSeasons;

                string queryFields = "e.ShowId, e.Season,e.Number,e.Title,e.FirstAired,e.TvDbid,e.TmdbId,e.Id, e.UpdatedAt,e.AbsoluteNumber, ";
                if (defaultLanguage)
                {
                    returnedSeasons= await DbConnectionAsync.QueryAsync<Episode>("SELECT " + queryFields +
                            " (wi.Id IS NOT NULL) AS IsSeen  FROM Episode e " +
                            " LEFT JOIN WatchedShowEpisodeInfo wi on wi.EpisodeNumber=e.Number and wi.SeasonNumber = e.Season and wi.ShowId=e.ShowId "+
                            " JOIN InfoOnHome i ON i.Id=e.ShowId "+
                            " WHERE  e.FirstAired IS NOT NULL "+(hideAndIgnoreSpecialEpisodes?" AND e.Season > 0 ":string.Empty)+
                            (loadFullList ? " " : " AND e.FirstAired >= (strftime('%s','now','start of day','-465 days')+ 62135596800)*10000000 AND e.FirstAired <= (strftime('%s','now','start of day','+365 days')+ 62135596800)*10000000 ")+
                            (getHiddenShowToo?string.Empty:"  AND i.IsHidden = 0 ")+(doNotGetAlreadySeen ? " AND wi.Id IS NULL " : string.Empty)+
                             " ORDER BY e.FirstAired ASC, e.Number ASC").ConfigureAwait(false);
                    return returnedSeasons;
                }



                // The e.* selection lets the translated path return full episodes, including
                // overviews, while the English path returns only the listed columns.
                returnedSeasons = (await 

                                   DbConnectionAsync.QueryAsync<EpisodeTranslated>("SELECT e.*, et.Overview as OverviewTranslated, et.Title as TitleTranslated, (wi.Id IS NOT NULL) AS IsSeen   FROM Episode e " +
                                                                         "  LEFT JOIN WatchedShowEpisodeInfo wi on wi.EpisodeNumber=e.Number AND wi.SeasonNumber = e.Season and wi.ShowId=e.ShowId "+
                                                                         " LEFT JOIN EpisodeTranslation et on et.Id=e.Id " +
                                                                         " JOIN InfoOnHome i ON i.Id=e.ShowId "+
                                                                         " WHERE  e.FirstAired IS NOT NULL " + (hideAndIgnoreSpecialEpisodes ? " AND e.Season > 0 " : string.Empty) +
                                                                         (loadFullList ? " " : " AND e.FirstAired >= (strftime('%s','now','start of day','-465 days')+ 62135596800)*10000000 AND e.FirstAired <= (strftime('%s','now','start of day','+365 days')+ 62135596800)*10000000 ") +
                                                                         (getHiddenShowToo ? string.Empty : "  AND i.IsHidden = 0 ") +
                                                                         (doNotGetAlreadySeen ? " AND wi.Id IS NULL " : string.Empty) +
                                                                            " ORDER BY e.FirstAired ASC, e.Number ASC ").ConfigureAwait(false))
                                  .Select(ep =>
                                          {
                                              if (!string.IsNullOrEmpty(ep.OverviewTranslated))
                                                  ep.Overview = ep.OverviewTranslated;

                                              if (!string.IsNullOrEmpty(ep.TitleTranslated))
                                                  ep.Title = ep.TitleTranslated;

                                              return ep;
                                          }).ToList<Episode>();
                
                    return returnedSeasons;

            }
        }

        /// <summary>
        /// Returns the URL of an image of Type 4 or 6 for the show, or null when none is stored.
        /// Because the WHERE clause limits the query to one ShowId, GROUP BY leaves at most one
        /// row. This method does not take _DbQueryLock.
        /// </summary>
        public static async  Task<string> GetImageUrlOfShowAsync(string tvdbId)
        {
            
                    string query = "SELECT ShowId,Url FROM ShowImage WHERE ShowId = ? ";

                    query += " AND (Type = 4 or Type = 6)  GROUP BY ShowId  ORDER BY Type ASC, Likes DESC, Origin DESC";

            return (await DbConnectionAsync.QueryAsync<ImageUrlAndTvDbId>(query, tvdbId).ConfigureAwait(false)).FirstOrDefault()?.Url;
        }


        /// <summary>
        /// Synchronous reader for episodes that aired at or before now, or before the start of
        /// today when startOfDay is set, shifted by deltaMinutes and ordered newest first. Season 0
        /// is always excluded. Results are optionally capped by top and restricted to visible shows
        /// or to shows with AlreadySeenEpisode above zero.
        /// </summary>
        public static List<ToastInformationForIncomingEpisodeWithUrl> GetToastInformationsForRecentlyAiredEpisodesFromCache(AvailableLanguages appLanguage, bool startOfDay, int top = -1, bool includeHiddenItems = false, int deltaMinutes = 0, bool ignoreShowToStart = false)
        {
            bool isEnglish = appLanguage == AvailableLanguages.English;

            string queryEnd = string.Empty;
            if (startOfDay)
            {
                queryEnd = ",'start of day'";
            }
            // Each fragment ends with AND because the fixed "e.Season>0" test follows it.
            // includeHiddenItems blanks the condition before ignoreShowToStart appends its test,
            // so setting both leaves only the AlreadySeenEpisode test.
            string condition = " i.IsHidden = 0 AND ";
            if (includeHiddenItems)
            {
                condition = " ";
            }
            if (ignoreShowToStart)
            {
                condition += " i.AlreadySeenEpisode > 0 AND ";
            }
            // Minutes become a signed seconds literal that is added to the Unix seconds before the
            // tick conversion: 30 gives "+1800", -15 gives "-900" and 0 gives "+0". A negative
            // value already carries its minus sign from ToString.
            string deltaQuery = (deltaMinutes >= 0 ? "+" : "") + (deltaMinutes * 60).ToString();
            string query;

            if (isEnglish)
            { 
                query = "SELECT e.Id as EpisodeId,e.AbsoluteNumber, s.Airtimezone as ShowTimezone, i.TvdbId as TvdbId, e.Title as EpisodeTitleOriginal,e.FirstAired,s.Title as ShowTitle, e.ShowId, e.Season,e.Number FROM Episode e LEFT JOIN ShowInfo s ON s.Id=e.ShowId JOIN InfoOnHome i ON i.Id=e.ShowId " +
                        "WHERE " + condition + " e.Season>0 AND e.FirstAired <= ((strftime('%s','now'" + queryEnd +
                        ")+ 62135596800 " + deltaQuery + " )*10000000) ORDER BY e.FirstAired DESC ";

            }
            else
            {

                query = "SELECT e.Id as EpisodeId,e.AbsoluteNumber, s.Airtimezone as ShowTimezone, i.TvdbId as TvdbId, e.Title as EpisodeTitleOriginal,et.Title as EpisodeTitleTranslated ,e.FirstAired,s.Title as ShowTitle, e.ShowId, e.Season,e.Number FROM Episode e LEFT JOIN ShowInfo s ON s.Id=e.ShowId LEFT JOIN EpisodeTranslation et on et.Id=e.Id JOIN InfoOnHome i ON i.Id=e.ShowId WHERE " +condition + " e.Season>0 AND e.FirstAired <= ((strftime('%s','now'" + queryEnd +
                        ")+ 62135596800 " + deltaQuery + " )*10000000) ORDER BY e.FirstAired DESC ";
            }

            // A top of zero or below leaves the query without a LIMIT.
            if (top > 0)
            {
                query += string.Format(" LIMIT {0}", top);
            }

            // Runs synchronously on the underlying connection without _DbQueryLock, then resolves
            // image URLs with a second synchronous query.
            List<ToastInformationForIncomingEpisodeWithUrl> listToReturn = DbConnectionAsync.GetConnection().Query<ToastInformationForIncomingEpisodeWithUrl>(query);

            SetImageUrlToToastInformation(listToReturn);

            return listToReturn;
        }


        /// <summary>
        /// Mirror of the recently aired reader for episodes at or after the shifted time, ordered
        /// oldest first.
        /// </summary>
        public static List<ToastInformationForIncomingEpisodeWithUrl> GetToastInformationsForIncomingEpisodesFromCache(AvailableLanguages appLanguage, bool startOfDay, int top = -1, bool includeHiddenItems = false, int deltaMinutes = 0, bool ignoreShowToStart = false)
        {
            bool isEnglish = appLanguage == AvailableLanguages.English;

            string queryEnd = string.Empty;
            if (startOfDay)
            {
                queryEnd = ",'start of day'";
            }
            string condition = " i.IsHidden = 0 AND ";
            if (includeHiddenItems)
            {
                condition = " ";
            }
            if (ignoreShowToStart)
            {
                condition += " i.AlreadySeenEpisode > 0 AND ";
            }
            string deltaQuery = (deltaMinutes >= 0 ? "+" : "") + (deltaMinutes * 60).ToString();
            string query;

            if (isEnglish)
            { 
                query = "SELECT e.Id as EpisodeId,e.AbsoluteNumber, s.Airtimezone as ShowTimezone, i.TvdbId as TvdbId, e.Title as EpisodeTitleOriginal,e.FirstAired,s.Title as ShowTitle, e.ShowId, e.Season,e.Number FROM Episode e LEFT JOIN ShowInfo s ON s.Id=e.ShowId JOIN InfoOnHome i ON i.Id=e.ShowId " +
                        "WHERE " + condition + " e.Season>0 AND e.FirstAired >= ((strftime('%s','now'" + queryEnd +
                        ")+ 62135596800 " + deltaQuery + " )*10000000) ORDER BY e.FirstAired ASC ";
            }
            else
            {

                query = "SELECT e.Id as EpisodeId,e.AbsoluteNumber, s.Airtimezone as ShowTimezone, i.TvdbId as TvdbId, e.Title as EpisodeTitleOriginal,et.Title as EpisodeTitleTranslated ,e.FirstAired,s.Title as ShowTitle, e.ShowId, e.Season,e.Number FROM Episode e LEFT JOIN ShowInfo s ON s.Id=e.ShowId LEFT JOIN EpisodeTranslation et on et.Id=e.Id JOIN InfoOnHome i ON i.Id=e.ShowId WHERE " +condition + " e.Season>0 AND e.FirstAired >= ((strftime('%s','now'" + queryEnd +
                        ")+ 62135596800 " + deltaQuery + " )*10000000) ORDER BY e.FirstAired ASC ";
            }

            if (top > 0)
            {
                query += string.Format(" LIMIT {0}", top);
            }


            List<ToastInformationForIncomingEpisodeWithUrl> listToReturn = DbConnectionAsync.GetConnection().Query<ToastInformationForIncomingEpisodeWithUrl>(query);

            SetImageUrlToToastInformation(listToReturn);

            return listToReturn;
        }

        /// <summary>
        /// Builds one query with an OR chain of placeholders, one per distinct TvdbId, closed by
        /// "ShowId=-1" so the last OR stays valid and an empty list still gives well-formed SQL.
        /// For example, two ids give "( ShowId = ? OR ShowId = ? OR  ShowId=-1 )" with two
        /// arguments. Each entry then gets the URL whose ShowId equals its TvdbId, or null.
        /// </summary>
        private static void SetImageUrlToToastInformation(List<ToastInformationForIncomingEpisodeWithUrl> infos)
        {
            List<string> showIds = infos.Select(s => s.TvdbId).Distinct().ToList();

            string query = "SELECT ShowId,Url FROM ShowImage WHERE ( ";
            List<object> args = new List<object>();

            foreach (string showId in showIds)
            {
                query += "ShowId = ? OR ";
                args.Add(showId);
            }
            query += " ShowId=-1 )  AND (Type = 4 or Type = 6)  GROUP BY ShowId  ORDER BY Type ASC, Likes DESC, Origin DESC";

            List<ImageUrlAndTvDbId> urlByTvDb = DbConnectionAsync.GetConnection()
                                                .Query<ImageUrlAndTvDbId>(query, args.ToArray());

            foreach (ToastInformationForIncomingEpisodeWithUrl info in infos)
            {
                info.Url= urlByTvDb.FirstOrDefault(im => im.ShowId == info.TvdbId)?.Url;
            }

        }

        /// <summary>
        /// Calls the async incoming reader with bannerImages set, which switches the fallback image
        /// types from 4 or 6 to 2 or 7.
        /// </summary>
        public static Task<List<ToastInformationForIncomingEpisodeWithUrl>> GetToastInformationsForIncomingEpisodesFromCacheWithBannerImagesAsync(AvailableLanguages appLanguage, bool startOfDay, int top = -1, bool includeHiddenItems = false, int deltaMinutes = 0, bool ignoreShowToStart = false)
        {
            return GetToastInformationsForIncomingEpisodesFromCacheAsync(appLanguage, startOfDay, top, includeHiddenItems, deltaMinutes, ignoreShowToStart, true);
        }

        /// <summary>
        /// Async reader for upcoming episodes, run under _DbQueryLock. When hidden items are
        /// excluded, it also joins each episode's ShowSeason and drops episodes whose season Id
        /// appears in HiddenItem, on top of the InfoOnHome.IsHidden test.
        /// </summary>
        public static async Task<List<ToastInformationForIncomingEpisodeWithUrl>> GetToastInformationsForIncomingEpisodesFromCacheAsync(AvailableLanguages appLanguage, bool startOfDay, int top = -1, bool includeHiddenItems = false, int deltaMinutes = 0, bool ignoreShowToStart = false,bool bannerImages=false)
        {
            using (await _DbQueryLock.LockAsync())
            {
                bool isEnglish = appLanguage == AvailableLanguages.English;

                string queryEnd = string.Empty;
                if (startOfDay)
                {
                    queryEnd = ",'start of day'";
                }

                // The default condition refers to hi, which exists only through extraJoin.
                // includeHiddenItems switches both off together, so a change to one has to be
                // matched in the other.
                string condition = " i.IsHidden = 0 AND hi.TraktId IS NULL AND ";
                string extraJoin = includeHiddenItems ? " " : "LEFT JOIN ShowSeason season ON e.Season = season.Number AND season.ShowId = e.ShowId " + " LEFT JOIN HiddenItem hi ON hi.TraktId = season.Id ";

                if (includeHiddenItems)
                {
                    condition = " ";
                }

                if (ignoreShowToStart)
                {
                    condition += " i.AlreadySeenEpisode > 0 AND ";
                }
                string deltaQuery = (deltaMinutes >= 0 ? "+" : "") + (deltaMinutes * 60).ToString();
                string query;

                if (isEnglish)
                {
                    query = "SELECT e.Id as EpisodeId,e.AbsoluteNumber, s.Airtimezone as ShowTimezone, i.TvdbId as TvdbId, e.Title as EpisodeTitleOriginal,e.FirstAired,s.Title as ShowTitle, e.ShowId, e.Season,e.Number FROM Episode e LEFT JOIN ShowInfo s ON s.Id=e.ShowId JOIN InfoOnHome i ON i.Id=e.ShowId " + extraJoin + "WHERE "
                                                     + condition + " e.Season>0 AND e.FirstAired >= ((strftime('%s','now'" + queryEnd +
                                                                        ")+ 62135596800 " + deltaQuery + " )*10000000) ORDER BY e.FirstAired ASC ";
                }
                else
                {

                    query = "SELECT e.Id as EpisodeId,e.AbsoluteNumber, s.Airtimezone as ShowTimezone, i.TvdbId as TvdbId, e.Title as EpisodeTitleOriginal,et.Title as EpisodeTitleTranslated ,e.FirstAired,s.Title as ShowTitle, e.ShowId, e.Season,e.Number FROM Episode e LEFT JOIN ShowInfo s ON s.Id=e.ShowId LEFT JOIN EpisodeTranslation et on et.Id=e.Id JOIN InfoOnHome i ON i.Id=e.ShowId " + extraJoin + "WHERE "
                                                     + condition + " e.Season>0 AND e.FirstAired >= ((strftime('%s','now'" +
                                                                    queryEnd + ")+ 62135596800 " + deltaQuery + " )*10000000) ORDER BY e.FirstAired ASC ";
                }

                if (top > 0)
                {
                    query += string.Format(" LIMIT {0}", top);
                }


                // The image lookup below runs inside the same lock as this episode query.
                List<ToastInformationForIncomingEpisodeWithUrl> listToReturn = await DbConnectionAsync.QueryAsync<ToastInformationForIncomingEpisodeWithUrl>(query).ConfigureAwait(false);

                await SetImageUrlToToastInformationAsync(listToReturn, bannerImages).ConfigureAwait(false);
                
                return listToReturn;
            }
        }

        /// <summary>
        /// Fills Url in two passes: first from InfoOnHome.ImageUrl keyed by ShowId, then, only for
        /// entries still null, from ShowImage by TvdbId. The second query is skipped when every
        /// entry already has a URL. ToDictionary throws if InfoOnHome holds two rows with the same
        /// Id.
        /// </summary>
        private static async Task SetImageUrlToToastInformationAsync(List<ToastInformationForIncomingEpisodeWithUrl> infos,bool bannerImages)
        {
            Dictionary<string, InfoOnHome> infoOnHomeById=(
                await DbConnectionAsync.Table<InfoOnHome>().ToListAsync().ConfigureAwait(false)).ToDictionary<InfoOnHome,string,InfoOnHome>(i=>i.Id, i=>i);

            foreach (ToastInformationForIncomingEpisodeWithUrl info in infos)
            {
                if (infoOnHomeById.TryGetValue(info.ShowId, out InfoOnHome infOnHome))
                {
                    info.Url = infOnHome?.ImageUrl;
                }
            }

            // Entries whose InfoOnHome image is null, or whose show has no InfoOnHome row, go on
            // to ShowImage. Using distinct ids keeps one placeholder per show.
            List<string> showIds = infos.Where(ep=>ep.Url==null).Select(s => s.TvdbId).Distinct().ToList();

            if (showIds.Any())
            {
                string query = "SELECT ShowId,Url FROM ShowImage WHERE ( ";
                List<object> args = new List<object>();

                foreach (string showId in showIds)
                {
                    query += "ShowId = ? OR ";
                    args.Add(showId);
                }

                // bannerImages selects image types 2 or 7 instead of 4 or 6.
                string extraCondition = bannerImages ? " AND (Type = 2 or Type = 7) " : " AND (Type = 4 or Type = 6) ";
                
                query += " ShowId=-1 ) "+ extraCondition + " GROUP BY ShowId  ORDER BY Type ASC, Likes DESC, Origin DESC";

                List <ImageUrlAndTvDbId> urlByTvDb =
                    await DbConnectionAsync.QueryAsync<ImageUrlAndTvDbId>(query, args.ToArray()).ConfigureAwait(false);

                foreach (ToastInformationForIncomingEpisodeWithUrl info in infos)
                {
                    if (info.Url == null)
                    {
                        info.Url = urlByTvDb.FirstOrDefault(im => im.ShowId == info.TvdbId)?.Url;
                    }
                }
            }
        }


        /// <summary>
        /// Takes an explicit start instead of now. The fromDate ticks plus deltaMinutes converted
        /// to ticks are inlined as a numeric literal. With ignoreHidden true the IsHidden test is
        /// dropped, so hidden shows are included.
        /// </summary>
        public static async Task<List<ToastInformationForIncomingEpisodeWithUrl>> GetToastInformationsForIncomingEpisodesFromCacheAsync(AvailableLanguages appLanguage, DateTime fromDate, bool ignoreHidden,int deltaMinutes)
        {
            bool isEnglish = appLanguage == AvailableLanguages.English;

            long from = fromDate.Ticks;
            // The long cast comes first so the product is computed in 64 bits. One minute is
            // 600,000,000 ticks, so in int arithmetic 4 minutes (2,400,000,000) would already
            // exceed Int32.MaxValue. Example: 5 minutes gives 3,000,000,000 ticks.
            long deltaTicks = ((long)deltaMinutes *60*10000*1000);
            from+= deltaTicks;

            string condition = " i.IsHidden = 0 AND ";
            if (ignoreHidden)
            {
                condition = " ";
            }
            string query;


            if (isEnglish)
            {
                query = "SELECT e.Id as EpisodeId,e.AbsoluteNumber, s.Airtimezone as ShowTimezone, i.TvdbId as TvdbId, e.Title as EpisodeTitleOriginal,e.FirstAired,s.Title as ShowTitle, e.ShowId, e.Season,e.Number FROM Episode e " +
                        "LEFT JOIN ShowInfo s ON s.Id=e.ShowId" +
                        " JOIN InfoOnHome i ON i.Id=e.ShowId WHERE "
                        + condition + " e.Season>0 AND e.FirstAired >= " + (from).ToString() +
                        " ORDER BY e.FirstAired ASC";
            }
            else
            {

                query = "SELECT e.Id as EpisodeId,e.AbsoluteNumber, s.Airtimezone as ShowTimezone, i.TvdbId as TvdbId, e.Title as EpisodeTitleOriginal,et.Title as EpisodeTitleTranslated ,e.FirstAired,s.Title as ShowTitle, e.ShowId, e.Season,e.Number FROM Episode e LEFT JOIN ShowInfo s ON s.Id=e.ShowId LEFT JOIN EpisodeTranslation et on et.Id=e.Id JOIN InfoOnHome i ON i.Id=e.ShowId WHERE "
                                                 + condition + " e.Season>0 AND e.FirstAired >= " + (from) +
                                                 " ORDER BY e.FirstAired ASC ";
                
            }

            List<ToastInformationForIncomingEpisodeWithUrl> listToReturn = await DbConnectionAsync.QueryAsync<ToastInformationForIncomingEpisodeWithUrl>(query).ConfigureAwait(false);

            await SetImageUrlToToastInformationAsync(listToReturn, false).ConfigureAwait(false);

            return listToReturn;
        }

        /// <summary>
        /// Returns upcoming episodes of one show from the current moment, excluding season 0, with
        /// the show id passed as a parameter. It returns the query task directly, takes no lock and
        /// sets no image URL.
        /// </summary>
        public static  Task<List<ToastInformationForIncomingEpisode>> GetToastInformationsForIncomingEpisodesForShowFromCacheAsync(string showId)
        {
            string query = "SELECT e.Id as EpisodeId,e.AbsoluteNumber, s.Airtimezone as ShowTimezone, i.TvdbId as TvdbId, e.Title as EpisodeTitleOriginal,e.FirstAired,s.Title as ShowTitle, e.ShowId, e.Season,e.Number FROM Episode e LEFT JOIN ShowInfo s ON s.Id=e.ShowId JOIN InfoOnHome i ON i.Id=e.ShowId " +
                           "WHERE e.ShowId = ? AND e.Season>0 AND e.FirstAired >= ((strftime('%s','now')+ 62135596800)*10000000) ORDER BY e.FirstAired ASC";
            return DbConnectionAsync.QueryAsync<ToastInformationForIncomingEpisode>(query, showId);

        }


        #region private class

        /// <summary>
        /// Holds the data for one replace operation so the same work can run through either
        /// transaction path in SaveLocalAsync.
        /// </summary>
        internal class EpisodeToSave
        {
            public string _showId;

            public List<ModelBaseWithId> epToSave;
            public List<ShowSeason> seasonToSave;

            /// <summary>
            /// Expects to run inside a transaction opened by the caller. It deletes every Episode
            /// and ShowSeason row for _showId and then inserts the new lists, so rows absent from
            /// the new data are removed from the cache. Passing false to InsertAll keeps it from
            /// opening a transaction of its own.
            /// </summary>
            public void ToSaveFunctionExpensive(SQLiteConnection conn)
            {
                conn.Table<Episode>().Delete(se => se.ShowId == _showId);
                conn.Table<ShowSeason>().Delete(se => se.ShowId == _showId);

                conn.InsertAll(seasonToSave, false);
                conn.InsertAll(epToSave, false);
            }
        }
        #endregion
    }
}
