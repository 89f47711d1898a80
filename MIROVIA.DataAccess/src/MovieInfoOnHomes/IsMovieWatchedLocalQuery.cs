/*
 * Checks whether WatchedMovieAssociation holds a row whose Id equals the given movie id, and wraps
 * the yes/no answer in an OperationResult.
 */
using System;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using System.Threading.Tasks;
using System.Linq;
using SQLite;

namespace MIROVIA.DataAccess.MovieInfoOnHomes
{
    public class IsMovieWatchedLocalQuery : LocalQuery<OperationResult<bool>>
    {
        private readonly string _movieId;

        public IsMovieWatchedLocalQuery(string movieId)
        {
            _movieId = movieId;
        }
        protected override async Task<OperationResult<bool>> ExecuteLocalAsync()
        {
            var asso = await DbConnectionAsync.Table<WatchedMovieAssociation>()
                                              .FirstOrDefaultAsync(asso => asso.Id == _movieId);
            // A missing row gives a successful false result rather than an error.
            return OperationResult.From(asso != null);
        }
    }
}
