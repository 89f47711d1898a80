/*
 * Sends one season rating to the remote sync endpoint, where the season is addressed by its number
 * inside its show, then mirrors it locally. The local Rating row is keyed by the separate season
 * id, while the ShowSeason row to update is found by show id and season number, so both
 * identifiers must refer to the same season. Afterwards the memory caches of the ratings, show
 * seasons and that season's single-rating query are cleared. A timeout cancellation of the post
 * still leads to these local updates.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Season;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Ratings
{
    public class RateASeasonQuery : StandardWriteQueryBase<OperationResultBoolean>
    {
        private readonly string _showId;
        private readonly int _seasonNumber;
        private readonly int _rating;
        private readonly string _seasonId;

        protected override string UriSuffix => "sync/ratings";
        public RateASeasonQuery(string showId, int seasonNumber, int rating, string seasonId)
        {
            _showId = showId;
            _seasonNumber = seasonNumber;
            _rating = rating;
            _seasonId = seasonId;
        }

        protected override async Task<OperationResultBoolean> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            // The season rating is nested under its show entry, whose own rating property is not
            // set.
            var parameters = new RateElementParameterDto() { shows = new[] { new MediaItemToRateDto() { ids = new Ids { trakt = _showId }, seasons = new[] { new SeasonToRateDto() { number = _seasonNumber, rating = _rating } } } } };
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
                    con.InsertOrReplace(new Rating(_rating, System.DateTime.UtcNow, "season", _seasonId));

                    // When no matching season row exists, only the Rating row is written.
                    var season = con.Table<ShowSeason>().FirstOrDefault(e => e.ShowId == _showId && e.Number == _seasonNumber);

                    if (season != null)
                    {
                        // Running average of the votes: 7 over 1 vote plus a new 9 gives
                        // (7*1+9)/2, that is 16 divided by 2.
                        season.Rating = (season.Rating * season.Votes + _rating) / (season.Votes + 1);
                        season.Votes += 1;
                        con.Update(season);
                    }
                });
            }

            ClearMemoryCacheForQueryType<GetRatingsQuery>();
            ClearMemoryCacheForQueryType<GetShowSeasonsQuery>();
            new Ratings.GetRatingLocalQuery(_seasonId).ClearMemoryCacheForQuery();

            return new OperationResultBoolean { Result = true };
        }

    }
}
