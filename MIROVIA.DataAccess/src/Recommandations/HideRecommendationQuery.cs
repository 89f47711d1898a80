/*
 * Hides one recommended show or movie by sending a DELETE to its recommendation URI, with cache
 * reads and persistent cache writes turned off; no local data is changed.
 */
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain.Enums;

namespace MIROVIA.DataAccess.Recommandations
{
    public class HideRecommendationQuery : StandardWriteQueryBase<OperationResultBoolean>
    {
        private readonly string _mediaItemId;
        private readonly MediaItemType _mediaItemType;

        /// <summary>
        /// Any type other than Show goes to the movies path; a Show with id 12 gives
        /// recommendations/shows/12.
        /// </summary>
        protected override string UriSuffix => "recommendations/" + (_mediaItemType == MediaItemType.Show ? "shows" : "movies") + "/" + _mediaItemId;


        public HideRecommendationQuery(string mediaItemId, MediaItemType mediaItemType)
        {
            DisableWriteToPersistentCache = true;
            DisableReadFromCache = true;
            _mediaItemId = mediaItemId;
            _mediaItemType = mediaItemType;
        }

        protected override async Task<OperationResultBoolean> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            await ExecuteDeleteAsync(cancellationToken).ConfigureAwait(false);
            // Reached only when the DELETE completes without throwing.
            return OperationResultBoolean.True;
        }
    }
}
