/*
 * Fetches one person's full details from "people/{id}" and converts them to a ShowPeople with an
 * empty show id and the Cast type. The local read looks for a stored ShowPeople row, and saving
 * does nothing.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Show
{
    public class GetPeopleDetailsQuery : StandardQueryBase<ShowPeople>
    {
        private readonly string _peopleId;
        protected override string UriSuffix => "people/" + _peopleId;

        public GetPeopleDetailsQuery(string peopleId):base()
        {
            _peopleId = peopleId;
            GetParameters.Add("extended", "full");
            // The query may run without a connected user.
            NeedAConnectedUser = false;
        }

        protected override async Task<ShowPeople> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var people = await this.ExecuteGetAsync<Person>(cancellationToken).ConfigureAwait(false);
            return people.CreateShowPeopleWithPersonValues(string.Empty, ShowPeopleType.Cast);
        }   

        /// <summary>
        /// Any stored Id that ends with the person id matches; the first such row is returned, or
        /// null if none.
        /// </summary>
        protected override Task<ShowPeople> ExecuteLocalAsync() => 
            DbConnectionAsync.Table<ShowPeople>()
                             .Where(p => p.Id.EndsWith(_peopleId)).FirstOrDefaultAsync();

        /// <summary>
        /// Nothing is written; a cached completed task is returned.
        /// </summary>
        protected override Task SaveLocalAsync(ShowPeople toSave) => TaskFromResulTrueCache;
    }
}
