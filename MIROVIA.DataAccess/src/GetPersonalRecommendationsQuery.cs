/*
 * Syncs the user's personal recommendations between the remote sync/recommendations endpoint and a
 * local table. Each remote entry becomes a PersonalRecommendation holding the show's or movie's
 * trakt id, its type and its listing time, with duplicates removed by the comparer. Saving
 * replaces the whole table in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;

namespace MIROVIA.DataAccess
{
    public class GetPersonalRecommendationsQuery : StandardQueryBase<List<PersonalRecommendation>>
    {
        protected override string UriSuffix => "sync/recommendations";

        protected override async Task<List<PersonalRecommendation>> ExecuteRemoteAsync(CancellationToken c)
        {
            var dtoContainerArray = await ExecuteGetAsync<UserListItemDtoContainer[]>(c).ConfigureAwait(false);

            List<PersonalRecommendation> personalRecommendations = null;
            // If the server reports not modified and ETag handling is on, no list is built and
            // null is returned.
            if (!IsNotModified || DisableEtagManagement)
            {
                personalRecommendations = dtoContainerArray.Select
                (dto =>
                    dto.show != null
                    ? new PersonalRecommendation(dto.show.ids.trakt, MediaItemType.Show, dto.listed_at)
                    : new PersonalRecommendation(dto.movie.ids.trakt, MediaItemType.Movie, dto.listed_at)
                ).Distinct(PersonalRecommendationEqualityComparer.Instance).ToList();
            }

            return personalRecommendations;
        }

        protected override async Task<List<PersonalRecommendation>> ExecuteLocalAsync()
        {
            var listItems = await DbConnectionAsync.Table<PersonalRecommendation>().ToListAsync().ConfigureAwait(false);
            // An empty table gives null rather than an empty list.
            return listItems.Any() ? listItems : null;
        }

        protected override Task SaveLocalAsync(List<PersonalRecommendation> toSave)
        {
            return DbConnectionAsync.RunInTransactionAsync
            (
                conn => {
                    // Deleting and inserting in one transaction leaves either the old set or the
                    // new set, never a mix.
                    conn.DeleteAll<PersonalRecommendation>();
                    conn.InsertAll(toSave, false);
                }
            );
        }
    }
}
