/*
 * Fetches a movie's translation for one target language from a remote endpoint, reads it back from
 * the local SQLite table by movie id and language code, and stores fetched results. The
 * constructor turns the language enum into the two-letter code that is used both in the request
 * path and in the local lookup. Remote array items are converted by GetMovieTranslationResponseDto
 * into TranslationForMovie records.
 */
using System;
using System.Linq.Expressions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using SQLite;

namespace MIROVIA.DataAccess
{
    internal class TraktOnlyIdsObjectDto
    {
        public string trakt { get; set; }
    }

    internal class GetMovieTranslationResponseDto
    {
        public string title { get; set; }
        public string overview { get; set; }
        public string tagline { get; set; }
        public string language { get; set; }

        /// <summary>
        /// Id joins movie id and language code, e.g. "123" and "fr" give "123_fr".
        /// </summary>
        public TranslationForMovie ToTranslationForMovie(string movieId)
            => new TranslationForMovie() { Title = title, Overview = overview, Language = language, MovieId = movieId, Id = movieId + "_" + language, Tagline=tagline};
    }

    public class GetTranslationForMovieQuery : StandardQueryBase<TranslationForMovie>
    {
        private readonly string _movieId;
        private readonly string _targetLanguage;

        /// <summary>
        /// Example: movie "123" in Portuguese gives "movies/123/translations/pt".
        /// </summary>
        protected override string UriSuffix
            => "movies/" + _movieId + "/translations/" + _targetLanguage;

        public GetTranslationForMovieQuery(string movieId, AvailableLanguages language)
        {
            GetParameters.Add("extended", "full");
            NeedAConnectedUser = false;
            _movieId = movieId;
            // Brazil and Portuguese share "pt"; every other value, English included, falls back to
            // "en".
            switch (language)
            {
                case AvailableLanguages.French:
                    _targetLanguage = "fr";
                    break;
                case AvailableLanguages.Brazil:
                case AvailableLanguages.Portuguese:
                    _targetLanguage = "pt";
                    break;
                case AvailableLanguages.Spanish:
                    _targetLanguage = "es";
                    break;
                default:
                    _targetLanguage = "en";
                    break;
            }
        }

        protected override async Task<TranslationForMovie> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var response = await ExecuteGetAsync<GetMovieTranslationResponseDto[]>(cancellationToken).ConfigureAwait(false);
            // A not-modified reply with ETag handling on yields null instead of a translation.
            if (IsNotModified &&!DisableEtagManagement)
                return null;

            // Only the first returned translation is kept; an empty or null response gives null.
            return response?.Select(t => t.ToTranslationForMovie(_movieId))
                             ?.FirstOrDefault();
        }

        protected override Task<TranslationForMovie> ExecuteLocalAsync()
        {
            // Returns null when no row matches both the movie and the language code.
            return DbConnectionAsync.FindAsync<TranslationForMovie>(s => s.MovieId == _movieId && s.Language == _targetLanguage);
        }

        protected override async Task SaveLocalAsync(TranslationForMovie toSave)
        {
           // Wraps the insert-or-replace in a transaction on the async connection.
           await DbConnectionAsync.RunInTransactionAsync(conn =>
            {
                conn.InsertOrReplace(toSave);
            }).ConfigureAwait(false);
        }
    }
}
