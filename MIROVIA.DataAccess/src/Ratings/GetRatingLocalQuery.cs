/*
 * Looks up the locally stored rating for one element by its target id, with no remote call; the
 * rate queries clear this query's memory cache after each local write.
 */
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Ratings
{
    public class GetRatingLocalQuery : LocalQuery<Rating>
    {
        private readonly string _elementId;

        protected override string UriSuffix => "rating/" + _elementId;

        public GetRatingLocalQuery(string elementId)
        {
            _elementId = elementId;
        }

        protected override async Task<Rating> ExecuteLocalAsync()
        {
            // Returns null when no Rating row has a matching TargetId.
            return await DbConnectionAsync.Table<Rating>().FirstOrDefaultAsync(r => r.TargetId == _elementId)
                .ConfigureAwait(false);
        }
    }
}
