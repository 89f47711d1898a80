/*
 * Rebuilds the local SQLite database from nothing; the remote step makes no HTTP request, so
 * UriSuffix is a placeholder. It clears HttpQueryBase state, removes every table and index entry
 * from sqlite_master, compacts the file, resets user_version to 0, clears the memory cache and
 * then runs InitAsync, returning OperationResultBoolean.True.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;


namespace MIROVIA.DataAccess.Repair
{
    public class TryToRecreateDbQuery : StandardQueryBase<OperationResultBoolean>
    {
        protected override string UriSuffix
        {
            get
            {
                return "unused";
            }
        }

        public TryToRecreateDbQuery()
        {
            NeedAConnectedUser = false;
            DisableEtagManagement = true;
            DisableReadFromCache = true;
        }

        protected override async Task<OperationResultBoolean> ExecuteRemoteAsync(CancellationToken token)
        {
            await HttpQueryBase.ClearAsync();

            // writable_schema must be on for the delete from sqlite_master to be allowed, and it
            // is switched off again right after.
            await DbConnectionAsync.ExecuteScalarAsync<string>(" PRAGMA writable_schema = 1; ").ConfigureAwait(false);
            await DbConnectionAsync.ExecuteScalarAsync<string>("delete from sqlite_master where type in ('table', 'index');").ConfigureAwait(false);
            await DbConnectionAsync.ExecuteScalarAsync<string>(" PRAGMA writable_schema = 0; ").ConfigureAwait(false);
            // VACUUM rewrites the file, dropping the pages still held by the deleted tables and
            // indexes.
            await DbConnectionAsync.ExecuteScalarAsync<string>("VACUUM;").ConfigureAwait(false);
            await DbConnectionAsync.ExecuteScalarAsync<string>("PRAGMA user_version=0;").ConfigureAwait(false);

            ClearMemoryCache();
            await InitAsync();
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
