/*
 * Adds one movie or show to the user's personal recommendations, or removes it, on the remote
 * endpoint and then applies the same change locally. The constructor's flag chooses the endpoint
 * suffix, which response count is checked, and whether the local row is inserted or deleted. The
 * local update runs under the shared database lock in one transaction and also sets IsRecommended
 * on the matching home entry. It then clears GetPersonalRecommendationsQuery's in-memory cache, so
 * that query does not return the old list.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.DataAccess.Models;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;

namespace MIROVIA.DataAccess
{
    public class TogglePersonalRecommendationQuery : StandardWriteQueryBase<OperationResultBoolean>
    {
        private readonly string _mediaItemId;
        private readonly bool _setAsRecommended;
        private readonly MediaItemType _mediaItemType;

        protected override string UriSuffix => _setAsRecommended ? "sync/recommendations": "sync/recommendations/remove";

        public TogglePersonalRecommendationQuery(string mediaItemId, bool setAsRecommended, MediaItemType mediaItemType)
        {
            _mediaItemId = mediaItemId;
            _setAsRecommended = setAsRecommended;
            _mediaItemType = mediaItemType;
        }

        protected override async Task<OperationResultBoolean> ExecuteRemoteAsync(CancellationToken c)
        {
            // Any type other than Movie is sent in the shows array.
            var sync = _mediaItemType == MediaItemType.Movie
                            ? new ManagedWatchedInfoParameterDto
                            {
                                movies = new[] {
                                    new ItemWithIdsAndWatchedAt(_mediaItemId)
                                }
                            }
                            : new ManagedWatchedInfoParameterDto
                            {
                                shows = new[] {
                                    new ItemWithIdsAndWatchedAt(_mediaItemId)
                                }
                            };

            var response = await this.ExecutePostAsync<ToggleEpisodeWatchedInfoResponseDto, ManagedWatchedInfoParameterDto>(sync, false).ConfigureAwait(false);

            // The local cache is updated before the response counts are read, so it follows the
            // request even when the server reports no change.
            await UpdateDbCacheAsync(_setAsRecommended, _mediaItemType, _mediaItemId);

            var changedItems = _setAsRecommended ? response.added : response.deleted;
            // If an add returns added.shows = 1 and movies as null, this is 1 + 0 > 0, so Result
            // is true; a null count counts as zero.
            return new OperationResultBoolean
            {
                Result = (changedItems.shows ?? 0) + (changedItems.movies ?? 0) > 0
            };
        }

        protected override void ManageNonSuccessStatusCode(HttpResponseMessage responseMessage, string responseContent, string requestInitiator, string controllerName = "")
        {
            // A 420 status from this endpoint becomes TooMuchPersonalRecommendationsException
            // before the generic handling runs.
            if ((int)responseMessage.StatusCode == 420)
            {
                throw new TooMuchPersonalRecommendationsException();
            }

            base.ManageNonSuccessStatusCode(responseMessage, responseContent, requestInitiator, controllerName);
        }

        private static async Task UpdateDbCacheAsync(bool setAsRecommended, MediaItemType mediaItemType, string mediaItemId)
        {
            // WAIT for LOCK on DB conn and runInTransaction as writes from potential elsewhere has to be done before
            // otherwise could produce database is locked errors 
            using (await _DbQueryLock.LockAsync())
            {
                await DbConnectionAsync.RunInTransactionAsync(con => {
                    if (!setAsRecommended)
                    {
                        con.Table<PersonalRecommendation>().Delete(item => item.Id == mediaItemId);
                    }
                    else
                    {
                        // InsertOrReplace keeps a repeated add from clashing with an existing row
                        // for the same item.
                        con.InsertOrReplace(new PersonalRecommendation(mediaItemId, mediaItemType, null) { RecommendedAt = DateTime.UtcNow });
                    }
                    // Shows and movies keep their home entries in different tables; if no entry
                    // exists, nothing is changed there.
                    if (mediaItemType == MediaItemType.Show)
                    {
                        var info = con.Table<InfoOnHome>().FirstOrDefault(i => i.Id == mediaItemId);
                        if (info != null)
                        {
                            info.IsRecommended = setAsRecommended;
                            con.Update(info);
                        }
                    }
                    else
                    {
                        var info = con.Table<MovieInfoOnHome>().FirstOrDefault(i => i.Id == mediaItemId);
                        if (info != null)
                        {
                            info.IsRecommended = setAsRecommended;
                            con.Update(info);
                        }
                    }
                }).ConfigureAwait(false);
            }
            // The cache is cleared only after the transaction has been awaited, so a reload sees
            // the new rows.
            ClearMemoryCacheForQueryType<GetPersonalRecommendationsQuery>();
        }
    }
}
