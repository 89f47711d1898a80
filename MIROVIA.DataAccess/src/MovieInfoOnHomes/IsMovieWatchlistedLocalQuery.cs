/*
 * Checks whether WatchListMovieAssociation holds a row whose Id equals the given movie id, and
 * wraps the yes/no answer in an OperationResult.
 */
using System;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using System.Threading.Tasks;
using System.Linq;
using SQLite;

namespace MIROVIA.DataAccess.MovieInfoOnHomes
{
    public class IsMovieWatchlistedLocalQuery : LocalQuery<OperationResult<bool>>
    {
        private readonly string _movieId;

        public IsMovieWatchlistedLocalQuery(string movieId)
        {
            _movieId = movieId;
        }
        protected override async Task<OperationResult<bool>> ExecuteLocalAsync()
        {
            var asso = await DbConnectionAsync.Table<WatchListMovieAssociation>()
                                              .FirstOrDefaultAsync(asso => asso.Id == _movieId);
            // A missing row gives a successful false result rather than an error.
            return OperationResult.From(asso != null);
        }
    }
}
