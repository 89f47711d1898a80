/*
 * Reads cached season rows with Origin 1 or 2 without any remote call, and falls back to an empty
 * list if the query result is null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class GetHiddenSeasonsLocalQuery :
        LocalQuery<List<HiddenItem>>
    {
        protected override async Task<List<HiddenItem>> ExecuteLocalAsync()
        {
            var dbConnectionAsync = await DbConnectionAsync.Table<HiddenItem>().Where(hi => hi.Origin == 2 || hi.Origin == 1)
                .Where(hi => hi.IsSeason)
                .ToListAsync().ConfigureAwait(false);
            return dbConnectionAsync ?? new List<HiddenItem>();
        }
    }

}
