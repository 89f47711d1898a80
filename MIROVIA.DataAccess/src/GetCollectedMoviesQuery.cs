/*
 * Reads the user's collected movies as CollectedMovieAssociation rows and mirrors them in a local
 * table. The remote path maps each entry to its trakt id and two timestamps and drops repeated
 * movies. The local path reads the whole table, and saving replaces the table's contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class GetCollectedMoviesQuery : StandardQueryBase<List<CollectedMovieAssociation>>
    {
        private readonly string _userName;

        protected override string UriSuffix
        {
            get { return "users/" + _userName + "/collection/movies"; }
        }

        /// <summary>
        /// With the default, the path becomes users/me/collection/movies.
        /// </summary>
        public GetCollectedMoviesQuery(string user = "me")
        {
            _userName = user;
        }

        protected override async Task<List<CollectedMovieAssociation>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var dtos = await ExecuteGetAsync<List<GetCollectedMediaItemResponseDto>>(cancellationToken).ConfigureAwait(false);

            // Returns null when the server reports not-modified while etag handling is on.
            // Distinct uses the movie-id comparer, so two entries with the same id collapse into
            // the first one seen.
            return IsNotModified && !DisableEtagManagement ? null : dtos?.Select(dto => new CollectedMovieAssociation(dto.movie.ids.trakt, dto.last_updated_at, dto.collected_at)).Distinct(new IMovieInfoIdHolderEqualityComparer<CollectedMovieAssociation>()).ToList();
        }

        protected override async Task<List<CollectedMovieAssociation>> ExecuteLocalAsync()
        {
            var res = await DbConnectionAsync.Table<CollectedMovieAssociation>().ToListAsync();
            // An empty table yields null, not an empty list.
            return res.Any() ? res : null;
        }

        protected override async Task SaveLocalAsync(List<CollectedMovieAssociation> toSave)
        {
            // Deleting and inserting in one transaction means the table never holds a mix of old
            // and new rows.
            await DbConnectionAsync.RunInTransactionAsync(conn =>
            {
                conn.DeleteAll<CollectedMovieAssociation>();
                conn.InsertAll(toSave, false);
            }).ConfigureAwait(false);
        }
    }
}
