/*
 * Fetches the shows a person appears in from "people/{id}/shows" and maps the cast response to a
 * ShowPeople list with an empty show id. With the persistent cache and ETags turned off, an empty
 * local read and a no-op save, the data comes only from the remote call.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Show
{
    public class GetPeopleShowCreditsQuery : StandardQueryBase<List<ShowPeople>>
    {
        private readonly string _peopleId;
        protected override string UriSuffix => "people/" + _peopleId + "/shows";

        public GetPeopleShowCreditsQuery(string peopleId):base()
        {
            // Set before any execution so the base class neither writes the result to its
            // persistent cache nor sends or checks ETags.
            DisableWriteToPersistentCache = true;
            DisableEtagManagement = true;
            _peopleId = peopleId;
            GetParameters.Add("extended", "full");
        }

        protected override async Task<List<ShowPeople>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var people = await this.ExecuteGetAsync<GetShowCastResponseDto>(cancellationToken).ConfigureAwait(false);
            return people.ToShowPeopleList(string.Empty);
        }

        /// <summary>
        /// The local read is always an empty list, not null.
        /// </summary>
        protected override Task<List<ShowPeople>> ExecuteLocalAsync() => System.Threading.Tasks.Task.FromResult<System.Collections.Generic.List<ShowPeople>>(new List<ShowPeople>());

        protected override Task SaveLocalAsync(List<ShowPeople> toSave) => TaskFromResulTrueCache;
    }
}
