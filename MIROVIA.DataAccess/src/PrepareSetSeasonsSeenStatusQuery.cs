/*
 * Marks whole seasons of a show as watched or unwatched, starting from the given episodes. Under
 * the shared database lock it updates the local watched-episode cache inside a transaction. It
 * also stores ItemToSetAsSeenOrUnseen rows for the remote sync, whose endpoint depends on the seen
 * flag. With longTimeAgo set, timestamps are moved twenty years into the past.
 */
using SQLite;
using MIROVIA.AsyncHelpers;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MIROVIA.DataAccess
{
    public class PrepareSetSeasonsSeenStatusQuery : StandardWriteQueryBase<OperationResultBoolean>
    {
        private readonly string _showId;
        private readonly bool _setAsSeen;
        private readonly List<Episode> _extraEpisodes;
        private readonly bool _longTimeAgo;

        protected override string UriSuffix
        {
            get { return _setAsSeen ? $"sync/history" : $"sync/history/remove"; }
        }

        public PrepareSetSeasonsSeenStatusQuery(string showId, bool setAsSeen, List<Episode> extraEpisodes, bool longTimeAgo)
        {
            _showId = showId;
            _setAsSeen = setAsSeen;
            // Episodes with a null or empty Id are dropped, so they never decide which seasons are
            // touched.
            _extraEpisodes = extraEpisodes.Where(ep => !string.IsNullOrEmpty(ep.Id)).ToList();
            _longTimeAgo = longTimeAgo;
        }

        protected override async Task<OperationResultBoolean> ExecuteRemoteAsync(CancellationToken ct)
        {
            int[] targetSeasonsNumber = null;
            var setAsSeen = _setAsSeen;

            DateTime? when = DateTime.UtcNow;

            if (_longTimeAgo)
            {
                // For example, a call at 2024-05-01 UTC becomes 2004-05-01.
                when = when.Value.AddYears(-20);
            }
            // Only seasons that appear among the filtered episodes are processed; other seasons of
            // the show are left alone.
            var allEpisodeGroups = _extraEpisodes.GroupBy(s => s.Season).ToArray();
            targetSeasonsNumber = allEpisodeGroups.Select(g => g.Key).ToArray();

            var con = DbConnectionAsync;
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {

                // Read before the transaction runs, so ShouldBeRemoved sees the cache as it was
                // before this call's inserts.
                var alreadyWatched = await con.Table<WatchedShowEpisodeInfo>().Where(epInfo => epInfo.ShowId == _showId && targetSeasonsNumber.Contains(epInfo.SeasonNumber)).ToArrayAsync().ConfigureAwait(false);

                // True for every episode when unsetting; when setting, true only for episodes not
                // already cached. For example, with episodes 2x1 to 2x3 and 2x1 cached, rows are
                // stored for 2x2 and 2x3.
                bool ShouldBeRemoved(Episode e)
                {
                    return !setAsSeen || !alreadyWatched.Any(aw => aw.SeasonNumber == e.Season && aw.EpisodeNumber == e.Number);
                }

                // The transaction is started here but awaited only after the pending rows below
                // are inserted, all while the lock is held.
                var runInNewTransactionScopeTask = con.RunInTransactionAsync(con =>
                {
                    foreach (var seasonGroup in allEpisodeGroups)
                    {
                        var seasonNumber = seasonGroup.Key;
                        if (_setAsSeen)
                        {
                            var existingOne = con.Table<WatchedShowEpisodeInfo>().Where(epInfo => epInfo.SeasonNumber == seasonNumber && epInfo.ShowId == _showId).ToList();
                            // Adds only aired episodes whose number is not already cached for this
                            // season.
                            var epsToAdd = seasonGroup.Where(e => e.IsAired && existingOne.All(u => u.EpisodeNumber != e.Number)).Select(ep => new WatchedShowEpisodeInfo()
                            {
                                EpisodeNumber = ep.Number,
                                SeasonNumber = ep.Season,
                                ShowId = _showId,
                                Id = Guid.NewGuid(),
                                LastWatchedAt = _longTimeAgo ? when : DateTime.UtcNow
                            }).ToList();
                            if (epsToAdd.Any())
                            {
                                // The enclosing transaction already wraps this, so no nested one
                                // is opened.
                                con.InsertAll(epsToAdd, runInTransaction: false);
                            }
                        }
                        else
                        {
                            // Unsetting clears every cached row for the season, not just the
                            // listed episodes.
                            con.Table<WatchedShowEpisodeInfo>()
                                .Delete(epInfo => epInfo.SeasonNumber == seasonNumber && epInfo.ShowId == _showId);
                        }
                    }

                    // Unaired episodes are skipped when setting as seen; all listed episodes are
                    // handled when unsetting.
                    foreach (var ep in _extraEpisodes.Where(e => !_setAsSeen || e.IsAired))
                    {
                        PrepareToggleEpisodeWatchedInfoQuery.UpdateDbCacheForEpisode(con, _showId, ep.Number, ep.Season, _setAsSeen, _longTimeAgo ? when : DateTime.UtcNow);

                    }
                });

                foreach (var seasonGroup in allEpisodeGroups)
                {
                    // When always carries the computed time, while CreatedAt uses local time;
                    // TryToBeSetNumber starts at zero.
                    var itemToAdd = seasonGroup.Where(ShouldBeRemoved).Select(it => new ItemToSetAsSeenOrUnseen()
                    {
                        When = when,
                        CreatedAt = DateTime.Now,
                        EpisodeId = it.Id,
                        EpisodeNumber = it.Number,
                        IsSeen = _setAsSeen,
                        SeasonNumber = it.Season,
                        ShowId = _showId,
                        TryToBeSetNumber = 0,
                    });
                    await con.InsertAllAsync(itemToAdd).ConfigureAwait(false);
                }

                await runInNewTransactionScopeTask.ConfigureAwait(false);
            }

            // Returned after both the cache and the pending rows have been written.
            return new OperationResultBoolean();
        }
    }
}
