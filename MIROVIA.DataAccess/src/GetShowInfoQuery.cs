/*
 * Loads one show's details from the remote `shows/{id}` endpoint with extended data and converts
 * the response into a `ShowInfo`. Before returning, it carries over TMDB fields from the locally
 * stored copy and, when no TMDB id is known, tries lookups by TVDB id and then by IMDb id. Local
 * reads join `ShowInfo` with `TranslationForShow` to substitute the translated title and overview
 * for the requested language, unless that language is `none`. Static helpers read every cached
 * show, or status and update time, under the shared `_DbQueryLock`. The response DTO also fills
 * `UserListItem` rows, and `ShowInfoLight` maps a subset of the same table's columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Helpers;

namespace MIROVIA.DataAccess
{
    /// <summary>
    /// Query for a single show, keyed by the trakt id that `FillShowInfoData` stores in `Id`.
    /// </summary>
    public class GetShowInfoQuery : StandardQueryBase<ShowInfo>
    {
        private readonly string _showId;
        private readonly AvailableLanguages _dataLanguage;
        /// <summary>
        /// True only when the data language is `none`; local reads then skip the translation join
        /// entirely.
        /// </summary>
        private readonly bool _ignoreTranslations;

        protected override string UriSuffix => $"shows/{_showId}";

        public GetShowInfoQuery(string showId, AvailableLanguages dataLanguage, bool DisableEtagManagement = false)
        {
            GetParameters.Add("extended", "full");
            // Adds the language, formatted by enum name, as a GET parameter, so two queries for
            // one show in different languages carry different parameters.
            GetParameters.Add("usedForUniqueQueryKeyByLanguage", dataLanguage.ToString("G"));
            if (DisableReadFromCache)
            {
                // A fresh GUID in "N" format (32 hex digits, no hyphens) makes every such
                // request's parameters unique.
                GetParameters.Add("noCache", Guid.NewGuid().ToString("N"));
            }

            this.DisableEtagManagement = DisableEtagManagement;
            NeedAConnectedUser = false;
            _showId = showId;
            _dataLanguage = dataLanguage;
            _ignoreTranslations = ComputeIgnoreTranslations(_dataLanguage);
        }

        private static bool ComputeIgnoreTranslations(AvailableLanguages dataLanguage)
        {
            return dataLanguage == AvailableLanguages.none;
        }

        protected override async Task<ShowInfo> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var result = await ExecuteGetAsync<GetShowInfoResponseDto>(cancellationToken).ConfigureAwait(false);
            // When the server reports the data unchanged and ETag handling is on, null is returned
            // before any conversion or lookup.
            if (IsNotModified && !DisableEtagManagement)
            {
                return null;
            }

            var transformed = result.ToShowInfo();
            // The stored copy is read so that TMDB fields filled earlier survive the rebuild from
            // remote data; they are copied only when `RatingTmdb` is set.
            var existingShowSaved = await ReadLocalWithRetryAsync().ConfigureAwait(false);
            if (existingShowSaved != null && existingShowSaved.RatingTmdb != null)
            {
                transformed.RatingTmdb = existingShowSaved.RatingTmdb;
                transformed.VotesTmdb = existingShowSaved.VotesTmdb;
                transformed.TmdbId = existingShowSaved.TmdbId;
                transformed.OrignalName = existingShowSaved.OrignalName;
                transformed.CreatedBy = existingShowSaved.CreatedBy;
            }

            // A TMDB id that came from the remote ids or from the stored copy ends the method
            // without any lookup.
            if (!string.IsNullOrEmpty(transformed.TmdbId))
            {
                return transformed;
            }

            // A cached TmdbId that was not copied above (because RatingTmdb was null) is copied
            // here and skips the lookups.
            if (!string.IsNullOrEmpty(existingShowSaved?.TmdbId))
            {
                transformed.TmdbId = existingShowSaved.TmdbId;
                return transformed;
            }

            // `FillShowInfoData` never leaves `TvdbId` empty, so this TVDB lookup is always
            // attempted when this point is reached.
            if (!string.IsNullOrEmpty(transformed.TvdbId))
            {
                var tmdbId = await new FindTmdbIdFromExternalIdQuery(transformed.TvdbId, FindTmdbIdFromExternalIdQuery.FindTmdbIdExternalIdType.TvdbId).ExecuteAsync(cancellationToken);
                if (tmdbId.HasValue)
                {
                    transformed.TmdbId = tmdbId.Value.ToString();
                }
            }

            // The IMDb lookup runs only as a fallback, when the TVDB lookup found nothing.
            if (string.IsNullOrEmpty(transformed.TmdbId) && !string.IsNullOrEmpty(result.ids?.imdb))
            {
                var tmdbId = await new FindTmdbIdFromExternalIdQuery(result.ids.imdb, FindTmdbIdFromExternalIdQuery.FindTmdbIdExternalIdType.ImdbId).ExecuteAsync(cancellationToken);
                if (tmdbId.HasValue)
                {
                    transformed.TmdbId = tmdbId.Value.ToString();
                }
            }

            return transformed;
        }

        protected override async Task SaveLocalAsync(ShowInfo toSave)
        {
            // Inserts or replaces by primary key, so saving the same show again overwrites its
            // row.
            await DbConnectionAsync.InsertOrReplaceAsync(toSave).ConfigureAwait(false);
        }

        /// <summary>
        /// Work On SQLite DB with InfoOnHome Table Joined
        /// </summary>
        public static async Task<List<ShowStatusAndUpdatedAt>> GetShowStatusesAndLastUpdatedAtAsync()
        {
            // Holding `_DbQueryLock` keeps this read from interleaving with other queries that
            // take the same lock.
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                // The inner join returns only shows that also have an `InfoOnHome` row.
                var query1 = "Select i.Id, s.Status, s.UpdatedAt from ShowInfo s JOIN InfoOnHome i on i.Id = s.Id ";
                return await DbConnectionAsync.QueryAsync<ShowStatusAndUpdatedAt>(query1).ConfigureAwait(false);
            }
        }

        public static async Task<List<ShowInfo>> GetAllShowInfosFromCacheAsync(AvailableLanguages usedLanguage)
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                bool ignoreTranslations = ComputeIgnoreTranslations(usedLanguage);
                if (ignoreTranslations)
                {
                    // With language `none`, the stored rows are returned untranslated.
                    return await DbConnectionAsync.Table<ShowInfo>().ToListAsync().ConfigureAwait(false);
                }
                else
                {
                    var tlIsoCode = LanguageHelper.GetAppCurrentLanguageIsoCode(usedLanguage);
                    // Translations with a null Language also match. If several rows match one
                    // show, the row in the requested language is kept, otherwise the first row.
                    var query = $"SELECT s.*, t.Title as TitleTranslated, t.Language as Language  FROM ShowInfo s LEFT OUTER JOIN {nameof(TranslationForShow)} t " +
                        " ON s.Id=t.ShowId AND (t.Language IS NULL OR t.Language=?)";
                    var queryResult = await DbConnectionAsync.QueryAsync<ShowInfoTranslated>(query, tlIsoCode).ConfigureAwait(false);
                    return queryResult.GroupBy(ep => ep.Id)
                        .Select(g => g.FirstOrDefault(i => string.Equals(tlIsoCode, i.Language, StringComparison.OrdinalIgnoreCase)) ?? g.First())
                        .Select(ep =>
                    {
                        // Title is replaced only by a non-empty translation. A show with no
                        // matching translation row has a null `TitleTranslated` and keeps its
                        // original title.
                        if (!string.IsNullOrEmpty(ep.TitleTranslated))
                        {
                            ep.Title = ep.TitleTranslated;
                        }

                        return ep;
                    }).ToList<ShowInfo>();
                }
            }
        }

        protected override async Task<ShowInfo> ExecuteLocalAsync()
        {
            if (_ignoreTranslations)
            {
                // Returns null when the show is not stored locally.
                return await DbConnectionAsync.FindAsync<ShowInfo>(s => s.Id == _showId).ConfigureAwait(false);
            }

            var tlCode = LanguageHelper.GetAppCurrentLanguageIsoCode(_dataLanguage);
            // Unlike the list query, only rows in exactly the requested language join. A show
            // without such a translation still yields one row, with null translated columns.
            var query = "SELECT s.*, t.Overview as OverviewTranslated, t.Title as TitleTranslated,t.Language as Language FROM ShowInfo s LEFT OUTER JOIN TranslationForShow t " +
                         " ON s.Id=t.ShowId AND t.Language=? " +
                         " WHERE s.Id=? ";
            var queryResult = await DbConnectionAsync.QueryAsync<ShowInfoTranslated>(query, tlCode, _showId).ConfigureAwait(false);

            // Prefers the row whose language matches ignoring case; otherwise it takes the first
            // row, if any.
            var show = queryResult.FirstOrDefault(i => tlCode.Equals(i.Language, System.StringComparison.OrdinalIgnoreCase)) ?? queryResult.FirstOrDefault();
            if (show == null)
            {
                return null;
            }

            // Overview and title are substituted independently, so a translation with only a title
            // keeps the original overview.
            if (!string.IsNullOrEmpty(show.OverviewTranslated))
            {
                show.Overview = show.OverviewTranslated;
            }

            if (!string.IsNullOrEmpty(show.TitleTranslated))
            {
                show.Title = show.TitleTranslated;
            }

            return show;
        }
    }

    public class GetShowInfoResponseDto
    {
        public string title { get; set; }

        public int? year { get; set; }

        public Ids ids { get; set; }

        public string overview { get; set; }

        public DateTime? first_aired { get; set; }

        public Airs airs { get; set; }

        public int? runtime { get; set; }

        public string certification { get; set; }

        public string network { get; set; }

        public string country { get; set; }

        public string trailer { get; set; }

        public string homepage { get; set; }

        public string status { get; set; }

        public float rating { get; set; }

        public int? votes { get; set; }

        public DateTime? updated_at { get; set; }

        public string[] genres { get; set; }

        public int aired_episodes { get; set; }

        public DateTime? listed_at { get; set; }

        public ShowInfo ToShowInfo()
        {
            var result = new ShowInfo();
            FillShowInfoData(result);
            return result;
        }

        /// <summary>
        /// After the shared fill, `Id` is recomputed from the list id and the trakt id through
        /// `UserListItem.ComputeId`.
        /// </summary>
        public UserListItem ToUserListItemDto(string listId, int rank)
        {
            var result = new UserListItem();
            FillShowInfoData(result);
            result.ListedAt = listed_at;
            result.Rank = rank;
            result.UserListItemType = Domain.Enums.UserListItemType.Show;
            result.ListId = listId;
            result.ImdbId = ids?.imdb;
            result.Id = UserListItem.ComputeId(result.ListId, result.Id);
            return result;
        }

        /// <summary>
        /// Copies the DTO fields into a `ShowInfo` or subclass. It is shared by `ToShowInfo` and
        /// `ToUserListItemDto`, and `ids` must be non-null because it is dereferenced without a
        /// check.
        /// </summary>
        private void FillShowInfoData(ShowInfo result)
        {
            if (airs != null)
            {
                result.Airday = airs.day;
                result.Airtime = airs.time;
                result.Airtimezone = airs.timezone;
            }

            result.Title = title;
            result.Year = year;
            result.Overview = overview;
            result.FirstAired = first_aired;
            // A missing runtime becomes 45 and missing votes become 0.
            result.Runtime = runtime ?? 45;
            result.Certification = certification;
            result.Network = network;
            result.Country = country;
            result.Trailer = trailer;
            result.Homepage = homepage;
            result.Status = status;

            result.Rating = rating;
            result.Votes = votes ?? 0;

            result.UpdatedAt = updated_at;
            if (genres != null)
            {
                // Genres are stored as one string, e.g. ["drama","crime"] becomes "drama;crime"; a
                // null array leaves `Genres` untouched.
                result.Genres = string.Join(";", genres);
            }

            result.AiredEpisodes = aired_episodes;

            result.Id = ids.trakt;
            result.SlugId = ids.slug;
            result.TvdbId = ids.tvdb;
            if (string.IsNullOrEmpty(result.TvdbId))
            {
                // With no TVDB id, a placeholder is built from the trakt id, e.g. Id "123" gives
                // "fakeTvdbId_123".
                result.TvdbId = "fakeTvdbId_" + result.Id;
            }

            result.TmdbId = ids.tmdb;
        }
    }

    public class Airs
    {
        public string day { get; set; }
        public string time { get; set; }
        public string timezone { get; set; }
    }

    /// <summary>
    /// Maps onto the same `ShowInfo` table, reading only these columns.
    /// </summary>
    [SQLite.Table("ShowInfo")]
    public class ShowInfoLight
    {
        public string Id { get; set; }
        public string TvdbId { get; set; }
        public string Status { get; set; }
        public string Title { get; set; }
        public string Airtimezone { get; set; }
        public string Network { get; set; }
        public bool IsRecommended { get; set; }
        public float? UserRating { get; set; }
        public string TmdbId { get; set; }
    }
}
