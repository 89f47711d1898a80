/*
 * Reads the user's collected shows as CollectedShowAssociation rows and mirrors them in a local
 * table. Remote entries keep only the show's trakt id and last-updated time; collected_at is not
 * mapped, and repeated ids are not removed. The local path reads the table, and saving replaces
 * its contents.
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
    public class GetCollectedShowsQuery : StandardQueryBase<List<CollectedShowAssociation>>
    {
        private readonly string _userName;

        protected override string UriSuffix
        {
            get { return "users/" + _userName + "/collection/shows"; }
        }

        public GetCollectedShowsQuery(string user = "me")
        {
            _userName = user;
        }

        protected override async Task<List<CollectedShowAssociation>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var dtos = await ExecuteGetAsync<List<GetCollectedMediaItemResponseDto>>(cancellationToken).ConfigureAwait(false);

            // Returns null on a not-modified reply while etag handling is on; a null dto list also
            // gives null.
            return IsNotModified && !DisableEtagManagement ? null : dtos?.Select(dto => new CollectedShowAssociation { ShowId = dto.show.ids.trakt, LastUpdatedAt = dto.last_updated_at }).ToList();
        }

        protected async override Task<List<CollectedShowAssociation>> ExecuteLocalAsync()
        {
            var res = await DbConnectionAsync.Table<CollectedShowAssociation>().ToListAsync();
            // An empty table is reported as null.
            return res.Any() ? res : null;
        }

        protected override async Task SaveLocalAsync(List<CollectedShowAssociation> toSave)
        {
            // The delete and the insert share one transaction, so a failed insert leaves the
            // earlier rows in place.
            await DbConnectionAsync.RunInTransactionAsync(conn =>
            {
                conn.DeleteAll<CollectedShowAssociation>();
                conn.InsertAll(toSave, false);
            }).ConfigureAwait(false);
        }
    }
}
