/*
 * Requests the shows related to one show from "shows/{id}/related", always asking for 20 items
 * with extended=full, and maps each DTO to a ShowInfo in the order received. It sets the same
 * flags as the related-movies query, with NeedAConnectedUser turned off. The local read returns
 * null and the save step stores nothing.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;


namespace MIROVIA.DataAccess.Related
{
    public class GetRelatedShowsQuery : StandardQueryBase<List<ShowInfo>>
    {
        private readonly string _showId;

        protected override string UriSuffix
        {
            get
            {
                return $"shows/{_showId}/related";
            }
        }

        public GetRelatedShowsQuery(string showId)
        {
            _showId = showId;
            DisableWriteToPersistentCache = true;
            DisableReadFromCache = true;
            DisableEtagManagement = true;
            this.NeedAConnectedUser = false;

            GetParameters.Add("limit", "20");
            GetParameters.Add("extended", "full");
        }

        protected override async Task<List<ShowInfo>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var response = await ExecuteGetAsync<List<GetShowInfoResponseDto>>(cancellationToken).ConfigureAwait(false);
            // Select keeps the server's order, so the list comes back in the order the server
            // returned.
            return response.Select(p => p.ToShowInfo()).ToList();
        }

        protected override Task<List<ShowInfo>> ExecuteLocalAsync()
        {
            return Task.FromResult<List<ShowInfo>>(null);
        }

        protected override Task SaveLocalAsync(List<ShowInfo> serverResult)
        {
            return RemoteQueryBase.TaskFromResulTrueCache;
        }
    }
}
