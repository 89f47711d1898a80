/*
 * Checks whether a show has a stored InfoOnHome row by matching the row's Id against the show id,
 * and wraps the yes-or-no answer in an OperationResult.
 */
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.InfoOnHomeLocal
{
    public class IsShowManagedLocalQuery : LocalQuery<OperationResult<bool>>
    {
        private readonly string _showId;

        public IsShowManagedLocalQuery(string showId)
        {
            _showId = showId;
        }
        /// <summary>
        /// True when a home-screen row exists with this id, false when none matches.
        /// </summary>
        protected override async Task<OperationResult<bool>> ExecuteLocalAsync()
        {
            // Only the null check on the first match is kept, so the row's contents are never
            // used.
            return OperationResult.From(await DbConnectionAsync.Table<InfoOnHome>()
                                                                  .FirstOrDefaultAsync(s => s.Id == _showId).ConfigureAwait(false) !=null);
        }
    }
}
