/*
 * Sends one episode rating, then updates the local Episode row's average and vote count and stores
 * a Rating row keyed by the episode id. The rating is held as a float, matching the float rating
 * of the episode DTO, and is cast back to int for the Rating row. Only the ratings query's memory
 * cache and the episode's single-rating query are cleared afterwards.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Season;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Ratings
{
    public class RateAnEpisodeQuery : StandardWriteQueryBase<OperationResultBoolean>
    {
        private readonly string _episodeId;
        private readonly float _rating;

        protected override string UriSuffix => "sync/ratings";
        public RateAnEpisodeQuery(string episodeId, int rating)
        {
            _episodeId = episodeId;
            _rating = rating;
        }

        protected override async Task<OperationResultBoolean> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            // Episodes go in their own top-level array, addressed by id rather than nested under a
            // show and season.
            var parameters = new RateElementParameterDto() { episodes = new[] { new EpisodeToRateDto() { ids = new Ids { trakt = _episodeId }, rating = _rating } } };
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

            using (await _DbQueryLock.LockAsync())
            {
                await DbConnectionAsync.RunInTransactionAsync(con =>
                {
                    var episode = con.Table<Episode>().FirstOrDefault(e => e.Id == _episodeId);
                    if (episode != null)
                    {
                        // Because _rating is a float, the sum is computed in floating point: 6
                        // over 2 votes plus a new 9 gives (12+9)/3, that is 7.
                        episode.Rating = (episode.Rating * episode.Votes + _rating) / (episode.Votes + 1);
                        episode.Votes += 1;
                        con.Update(episode);
                    }
                    // The cast loses nothing, since the constructor only accepts an int.
                    con.InsertOrReplace(new Rating((int)_rating, System.DateTime.UtcNow, "episode", _episodeId));
                });
            }

            ClearMemoryCacheForQueryType<GetRatingsQuery>();
            new Ratings.GetRatingLocalQuery(_episodeId).ClearMemoryCacheForQuery();

            return new OperationResultBoolean { Result = true };
        }
    }
}
