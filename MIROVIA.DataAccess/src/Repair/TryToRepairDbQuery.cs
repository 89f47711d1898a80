/*
 * Runs a repair of the local database in place of a network call: the remote step calls
 * InitInternalAsync with true, then VACUUM to rebuild and compact the file, and reports
 * OperationResultBoolean.True.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;


namespace MIROVIA.DataAccess.Repair
{
    public class TryToRepairDbQuery : StandardQueryBase<OperationResultBoolean>
    {
        protected override string UriSuffix
        {
            get
            {
                return "unused";
            }
        }

        public TryToRepairDbQuery()
        {
            NeedAConnectedUser = false;
            DisableEtagManagement = true;
            DisableReadFromCache = true;
        }

        protected override async Task<OperationResultBoolean> ExecuteRemoteAsync(CancellationToken token)
        {
            // InitInternalAsync must finish before VACUUM runs; an exception from either step
            // propagates out of this method instead of producing a false result.
            await InitInternalAsync(true).ConfigureAwait(false);
            await DbConnectionAsync.ExecuteAsync("VACUUM").ConfigureAwait(false);
            return OperationResultBoolean.True;
        }

        protected override Task<OperationResultBoolean> ExecuteLocalAsync()
        {
            return Task.FromResult<OperationResultBoolean>(null);
        }

        protected override Task SaveLocalAsync(OperationResultBoolean serverResult)
        {
            return RemoteQueryBase.TaskFromResulTrueCache;
        }
    }
}
