/*
 * Fetches the user's last activity timestamps from sync/last_activities and returns them
 * deserialized as UserLastActivitiesDto, with ETag handling off.
 */
namespace MIROVIA.DataAccessS.LastActivities
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using MIROVIA.DataAccess.Infra;
    using MIROVIA.Domain;

    public class GetLastActivitiesQuery : RemoteQueryBase
    {
        public GetLastActivitiesQuery()
        {
            // A new GUID in N format per instance gives each instance a distinct noCache value;
            // reusing one instance sends the same value again.
            this.GetParameters.Add("noCache", Guid.NewGuid().ToString("N"));
            this.DisableEtagManagement = true;
        }

        protected override string UriSuffix => "sync/last_activities";

        public async Task<UserLastActivitiesDto> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var toReturn = await this.ExecuteGetAsync<UserLastActivitiesDto>(cancellationToken).ConfigureAwait(false);
            return toReturn;
        }
    }
}
