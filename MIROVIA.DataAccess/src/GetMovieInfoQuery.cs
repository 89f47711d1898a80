/*
 * Fetches one movie's full details from the remote "movies/{id}" endpoint and keeps a local SQLite
 * row for it. On the remote path the response is mapped to a MovieInfo. The stored row is then
 * read under the shared database lock so that its TMDB rating, votes and id carry over. If neither
 * side has a TMDB id, a second query resolves one from the IMDb id. On the local path, English
 * reads the row as stored, while other languages join a translation table and overlay any
 * non-empty translated text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using MIROVIA.AsyncHelpers;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Trending;
using MIROVIA.Domain;
using MIROVIA.Helpers;

namespace MIROVIA.DataAccess
{
    public class GetMovieInfoQuery : StandardQueryBase<MovieInfo>
    {
       
        private readonly string _movieId;
        private readonly AvailableLanguages _dataLanguage;
        private readonly bool _ignoreTranslations;

        protected override string UriSuffix => "movies/" + _movieId;

        public GetMovieInfoQuery(string movieId, AvailableLanguages dataLanguage)
        {
            // The language is sent as a parameter, so requests for different languages carry
            // different parameter sets.
            GetParameters.Add("extended", "full");
            GetParameters.Add("usedForUniqueQueryKeyByLanguage", dataLanguage.ToString("G"));
            // A fresh GUID makes every request's parameter set unique whenever
            // DisableReadFromCache is set.
            if (DisableReadFromCache) GetParameters.Add("noCache", Guid.NewGuid().ToString("D"));
            NeedAConnectedUser = false;
            _movieId = movieId;
            _dataLanguage = dataLanguage;
            _ignoreTranslations = ComputeIgnoreTranslations(_dataLanguage);
        }

        /// <summary>
        /// Only English skips the translation join; every other language goes through the joined
        /// query in ExecuteLocalAsync.
        /// </summary>
        private static bool ComputeIgnoreTranslations(AvailableLanguages dataLanguage) { return dataLanguage == AvailableLanguages.English; }

        protected override async Task<MovieInfo> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var result = await ExecuteGetAsync<GetMovieInfoResponseDto>(cancellationToken).ConfigureAwait(false);

            // When the server reports "not modified" and ETag handling is active, null is returned
            // without mapping the response.
            if (IsNotModified && !DisableEtagManagement) return null;

            var mapGenreDto = result.ToMovieInfo();

            MovieInfo tmdb = null;

            // The local read runs while holding the static _DbQueryLock, the same lock
            // GetAllMovieInfosFromCacheAsync takes.
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
                tmdb = await ExecuteLocalAsync().ConfigureAwait(false);

            // The three TMDB fields are copied over the freshly mapped ones only when the stored
            // row has a TMDB rating, so the stored TmdbId replaces the one from the response.
            if (tmdb?.RatingTmdb != null)
            {
                mapGenreDto.RatingTmdb = tmdb.RatingTmdb;
                mapGenreDto.VotesTmdb = tmdb.VotesTmdb;
                mapGenreDto.TmdbId = tmdb.TmdbId;
            }

            // The extra lookup runs only when neither the mapped movie nor the stored row has a
            // TMDB id, and the response has an IMDb id.
            if (string.IsNullOrEmpty(mapGenreDto.TmdbId) &&  // case TMdB was not available for this Movie
                string.IsNullOrEmpty(tmdb?.TmdbId) &&
                string.IsNullOrEmpty(mapGenreDto.TmdbId) &&
                !string.IsNullOrEmpty(result.ids?.imdb))
            {
                var query = new FindTmdbIdFromExternalIdQuery(result.ids.imdb, FindTmdbIdFromExternalIdQuery.FindTmdbIdExternalIdType.ImdbId);
                var tmdbid = await query.ExecuteAsync(cancellationToken);
                // A null lookup result leaves TmdbId empty.
                if (tmdbid != null) mapGenreDto.TmdbId = tmdbid.ToString();
            }


            return mapGenreDto;

        }

        protected override async Task<MovieInfo> ExecuteLocalAsync()
        {

            if (_ignoreTranslations)
                return await DbConnectionAsync.FindAsync<MovieInfo>(s => s.Id == _movieId).ConfigureAwait(false);


            var tlCode = LanguageHelper.GetAppCurrentLanguageIsoCode(_dataLanguage);

            // The positional parameters bind in order: the language code first, then the movie id.
            // The LEFT OUTER JOIN still returns the movie row when no translation exists, with the
            // translated columns null.
            var query =
                @"SELECT s.*, t.Overview as OverviewTranslated, t.Title as TitleTranslated,t.Tagline as TaglineTranslated,t.Language as Language FROM MovieInfo s LEFT OUTER JOIN TranslationForMovie t  ON s.Id=t.MovieId AND t.Language=?  WHERE s.Id=? ";

            var queryresult = await DbConnectionAsync.QueryAsync<MovieInfoTranslated>(query, tlCode, _movieId).ConfigureAwait(false);
            // A row whose Language matches the code (ignoring case) is preferred, otherwise the
            // first row is used. For example, with no French translation the single joined row has
            // a null Language, so the fallback picks it and the original texts stay.
            MovieInfoTranslated result = queryresult.FirstOrDefault(i => tlCode.Equals(i.Language, StringComparison.OrdinalIgnoreCase));
            if (result == null) result = queryresult.FirstOrDefault();

            // No row means the movie is not stored locally.
            if (result == null) return null;

            if (!string.IsNullOrEmpty(result.OverviewTranslated))
            {
                result.Overview = result.OverviewTranslated;
            }
            if (!string.IsNullOrEmpty(result.TitleTranslated))
            {
                result.Title = result.TitleTranslated;
            }
            if (!string.IsNullOrEmpty(result.TaglineTranslated))
            {
                result.Tagline = result.TaglineTranslated;
            }

            return result;
        }

        /// <summary>
        /// Any existing row with the same primary key is replaced.
        /// </summary>
        protected override async Task SaveLocalAsync(MovieInfo toSave)
        {
            await DbConnectionAsync.InsertOrReplaceAsync(toSave).ConfigureAwait(false);
        }


        /// <summary>
        /// Mapping to the "MovieInfo" table lets the query fill the base columns plus the three
        /// aliased translation columns.
        /// </summary>
        [TableAttribute("MovieInfo")]
        internal class MovieInfoTranslated : MovieInfo
        {
            public string OverviewTranslated { get; set; }
            public string TitleTranslated { get; set; }
            public string TaglineTranslated { get; set; }
        }


        /// <summary>
        /// Returns every stored movie row, read under the shared lock.
        /// </summary>
        public static async Task<List<MovieInfo>> GetAllMovieInfosFromCacheAsync()
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
                return await DbConnectionAsync.Table<MovieInfo>().ToListAsync().ConfigureAwait(false);
        }
    }
}
