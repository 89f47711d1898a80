/*
 * Sends one show rating to the remote sync endpoint and, unless the post fails with something
 * other than a cancellation, mirrors it locally. It stores a Rating row keyed by the show id and
 * updates the average and vote count on the ShowInfo row if one exists. It then clears the memory
 * caches for the ratings, the show info and that show's single-rating query.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Ratings
{
    public class RateAShowQuery : StandardWriteQueryBase<OperationResultBoolean>
    {
        private readonly string _showId;
        private readonly int _rating;

        protected override string UriSuffix => "sync/ratings";
        public RateAShowQuery(string showId, int rating)
        {
            _showId = showId;
            _rating = rating;
        }

        protected override async Task<OperationResultBoolean> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var parameters = new RateElementParameterDto() { shows = new[] { new MediaItemToRateDto() { ids = new Ids { trakt = _showId }, rating = _rating } } };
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

            // The transaction commits the Rating row and the ShowInfo change together; the lock
            // keeps other holders of it from running in between.
            using (await _DbQueryLock.LockAsync())
            {
                await DbConnectionAsync.RunInTransactionAsync(con =>
                {
                    con.InsertOrReplace(new Rating(_rating, System.DateTime.UtcNow, "show", _showId));

                    var show = con.Table<ShowInfo>().FirstOrDefault(e => e.Id == _showId);
                    if (show != null)
                    {
                        // With Votes at 0 this reduces to the new rating itself: (r*0+5)/1 gives
                        // 5.
                        show.Rating = (show.Rating * show.Votes + _rating) / (show.Votes + 1);
                        show.Votes += 1;
                        con.Update(show);
                    }
                });
            }

            ClearMemoryCacheForQueryType<GetRatingsQuery>();
            ClearMemoryCacheForQueryType<GetShowInfoQuery>();
            // Clearing happens after the transaction, so the next read of this show's rating sees
            // the new row.
            new Ratings.GetRatingLocalQuery(_showId).ClearMemoryCacheForQuery();

            return new OperationResultBoolean { Result = true };
        }
    }
}
