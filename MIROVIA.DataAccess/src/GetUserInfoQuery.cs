/*
 * Loads the user's settings from the "users/settings" endpoint through the standard query base,
 * maps the response to a UserInfo, and stores it as the single local row that the local read
 * returns.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class GetUserInfoQuery : StandardQueryBase<UserInfo>
    {
        protected override string UriSuffix => "users/settings";

        protected override async Task<UserInfo> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var apiResponse = await ExecuteGetAsync<GetUserInfoResponse>(cancellationToken).ConfigureAwait(false);
            // When the server reports not-modified and ETag management is on, this returns null
            // instead of mapping the response.
            return IsNotModified && !DisableEtagManagement ? null : apiResponse.ToUserInfo();
        }

        protected override async Task<UserInfo> ExecuteLocalAsync() => await DbConnectionAsync.Table<UserInfo>().FirstOrDefaultAsync().ConfigureAwait(false);

        protected override async Task SaveLocalAsync(UserInfo toSave)
        {
            // Deleting then inserting in one transaction leaves exactly one UserInfo row, which
            // FirstOrDefaultAsync above then reads.
            await DbConnectionAsync.RunInTransactionAsync(conn =>
            {
                conn.DeleteAll<UserInfo>();
                conn.Insert(toSave);
            }).ConfigureAwait(false);
        }
    }
}
