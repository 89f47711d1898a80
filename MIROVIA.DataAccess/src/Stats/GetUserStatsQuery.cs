/*
 * Fetches a user's statistics from the remote "users/{id}/stats" resource for a connected user,
 * with persistent cache reads and writes and etag management all turned off. The local read yields
 * null and the local save does nothing, so the remote call is the only source of data.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;

namespace MIROVIA.DataAccess.Stats
{
    public class GetUserStatsQuery : StandardQueryBase<UserStatDTO>
    {
        private readonly string _userId;
        protected override string UriSuffix => "users/" + _userId + "/stats";

        public GetUserStatsQuery(string username)
        {
            DisableWriteToPersistentCache = true;
            DisableReadFromPersistentCache = true;
            DisableEtagManagement = true;
            NeedAConnectedUser = true;
            // Spaces become hyphens before escaping, so "jane doe" gives "users/jane-doe/stats".
            _userId = Uri.EscapeUriString(username?.Replace(" ", "-"));
        }

        protected override async Task<UserStatDTO> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            return await ExecuteGetAsync<UserStatDTO>(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns null because no local copy of the statistics is ever kept.
        /// </summary>
        protected override Task<UserStatDTO> ExecuteLocalAsync()
        {
            return Task.FromResult((UserStatDTO) null);
        }

        /// <summary>
        /// Discards the entity, in line with the persistent cache writes being disabled.
        /// </summary>
        protected override Task SaveLocalAsync(UserStatDTO entity)
        {
            return Task.CompletedTask;
        }
    }
}
