/*
 * Sends one movie rating to the remote sync endpoint, then records it locally as if the call
 * succeeded. A Rating row is stored, the movie's stored average and vote count are updated, and
 * the memory caches of the ratings and movie info queries are cleared. A timeout cancellation is
 * swallowed so this local update still happens; any other exception from the post leaves before
 * the local writes. The home data for the given language is rebuilt last, after the transaction
 * has committed.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.MovieInfoOnHomes;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Ratings
{
    public class RateAMovieQuery : StandardWriteQueryBase<OperationResultBoolean>
    {
        private readonly string _movieId;
        private readonly int _rating;
        private readonly AvailableLanguages _dataLanguage;

        protected override string UriSuffix => "sync/ratings";
        public RateAMovieQuery(string movieId, int rating, AvailableLanguages dataLanguage)
        {
            _movieId = movieId;
            _rating = rating;
            _dataLanguage = dataLanguage;
        }

        protected override async Task<OperationResultBoolean> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            // Only the movies array is filled; shows and episodes stay null.
            var parameters = new RateElementParameterDto() { movies = new[] { new MediaItemToRateDto() { ids = new Ids { trakt = _movieId }, rating = _rating } } };
            try
            {
                await ExecutePostAsync<string, RateElementParameterDto>(parameters).ConfigureAwait(false);
            }
            catch (System.OperationCanceledException ex)
            {
                // we don't want the queue to retry the request if the remote call is cancelled by a timeout.
                // We'll try immediatly to update cache so that it looks like the call is a succes.
                ex.WriteLineIfDebuggerAttached();
            }

            // The lock serialises this read-modify-write of the movie row with other code that
            // takes the same lock.
            using (await _DbQueryLock.LockAsync())
            {
                await DbConnectionAsync.RunInTransactionAsync(con =>
                {
                    con.InsertOrReplace(new Rating(_rating, System.DateTime.UtcNow, "movie", _movieId));

                    var movie = con.Table<MovieInfo>().FirstOrDefault(e => e.Id == _movieId);
                    if (movie != null)
                    {
                        // Folds the new vote into the stored average: a rating of 8 over 3 votes
                        // plus a new 6 gives (8*3+6)/(3+1), that is 30 divided by 4.
                        movie.Rating = (movie.Rating * movie.Votes + _rating) / (movie.Votes + 1);
                        movie.Votes += 1;
                        con.Update(movie);
                    }
                });
            }

            ClearMemoryCacheForQueryType<GetRatingsQuery>();
            ClearMemoryCacheForQueryType<GetMovieInfoQuery>();
            // Awaited after the transaction, so it runs against the already updated MovieInfo row.
            await new MovieInfoOnHomes.CreateMovieInfoOnHomesLocalQuery(_dataLanguage).ExecuteAsync().ConfigureAwait(false);
            // Builds the single-element query for the same id, whose UriSuffix is rating/ followed
            // by the movie id, and clears its memory cache.
            new Ratings.GetRatingLocalQuery(_movieId).ClearMemoryCacheForQuery();

            return new OperationResultBoolean { Result = true };
        }
    }
}
