/*
 * Loads one episode by id from the local database, left-joined with its watched record so the play
 * count, last watch time and an IsSeen flag come back with it. English reads straight into
 * Episode. Other languages also join EpisodeTranslation, read into EpisodeTranslated, and copy
 * non-empty translated text over the base title and overview. Either path returns null when no
 * episode has the id.
 */
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Season;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.InfoOnHomeLocal
{
    public class GetEpisodeLocalQuery : LocalQuery<Episode>
    {
        private readonly string _episodeId;
        private readonly AvailableLanguages _dataLanguage;

        public GetEpisodeLocalQuery(string episodeId, AvailableLanguages dataLanguage)
        {
            _episodeId = episodeId;
            _dataLanguage = dataLanguage;
        }

        protected override async Task<Episode> ExecuteLocalAsync()
        {
            // Shared column list for both queries; IsSeen is true only when the left join found a
            // watched row, so an unwatched episode still returns, with IsSeen false and null watch
            // columns.
            var selectEpisodePart = " ep.Runtime,ep.ShowId,ep.Season,ep.Number,ep.Overview,ep.Title,ep.Rating,ep.Votes,ep.FirstAired,ep.TvDbid,ep.tmdbid,ep.id, ep.ScreeenShotStillPath, wi.NumberOfPlays, (wi.Id IS NOT NULL) AS IsSeen, wi.LastWatchedAt ";

            if (_dataLanguage == AvailableLanguages.English)
            {
                // The watched row is matched on show id, season and episode number rather than on
                // the episode id.
                var query = $"SELECT {selectEpisodePart}, ep.Title as Title, ep.Overview as Overview FROM Episode ep " +
                            " LEFT JOIN WatchedShowEpisodeInfo wi on wi.EpisodeNumber=ep.Number and wi.SeasonNumber = ep.Season and wi.ShowId=ep.ShowId " +
                            " WHERE ep.Id = ?";
                return (await DbConnectionAsync.QueryAsync<Episode>(query, _episodeId).ConfigureAwait(false)).FirstOrDefault();
            }

            // CASE falls back to the base column when there is no translation row or its value is
            // NULL.
            var queryLocalized = $"SELECT {selectEpisodePart}, (CASE WHEN et.Title IS NULL THEN ep.Title ELSE et.Title END) as Title "+
                        ",(CASE WHEN et.Overview IS NULL THEN ep.Overview ELSE et.Overview END) as Overview "+
                        " FROM Episode ep LEFT JOIN EpisodeTranslation et on et.Id=ep.Id " +
                $" LEFT JOIN WatchedShowEpisodeInfo wi on wi.EpisodeNumber=ep.Number and wi.SeasonNumber = ep.Season and wi.ShowId=ep.ShowId " +
                " WHERE ep.Id = ?";
            // Reads into EpisodeTranslated so the translated fields can be applied below before
            // returning it as an Episode.
            var resultQuery = await DbConnectionAsync.QueryAsync<EpisodeTranslated>(queryLocalized, _episodeId).ConfigureAwait(false);
            return resultQuery.Select(ep =>
                        {
                            // Only non-empty translated values replace the base text; an empty
                            // string keeps the base title or overview.
                            if (!string.IsNullOrEmpty(ep.OverviewTranslated))
                                ep.Overview = ep.OverviewTranslated;
                            if (!string.IsNullOrEmpty(ep.TitleTranslated))
                                ep.Title = ep.TitleTranslated;
                            return ep;
                        }).FirstOrDefault();
        }
    }
}
