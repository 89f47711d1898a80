/*
 * Sends a DELETE to the "checkin" suffix and returns True whenever the awaited delete completes
 * without throwing.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;

namespace MIROVIA.DataAccess.Checkin
{
    public class DeleteActiveCheckinQuery : StandardWriteQueryBase<OperationResultBoolean>
    {
        protected override string UriSuffix => "checkin";

        protected override async Task<OperationResultBoolean> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            await ExecuteDeleteAsync(cancellationToken).ConfigureAwait(false);
            return OperationResultBoolean.True;
        }
    }
}
