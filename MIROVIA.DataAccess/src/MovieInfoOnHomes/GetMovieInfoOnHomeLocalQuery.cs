/*
 * Returns every cached MovieInfoOnHome row as written by the last rebuild, with no filtering or
 * ordering.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.MovieInfoOnHomes
{
    public class GetMovieInfoOnHomeLocalQuery : LocalQuery<List<MovieInfoOnHome>>
    {
        protected override async Task<List<MovieInfoOnHome>> ExecuteLocalAsync()
        {
            return await DbConnectionAsync.Table<MovieInfoOnHome>().ToListAsync().ConfigureAwait(false);
        }
    }
}
