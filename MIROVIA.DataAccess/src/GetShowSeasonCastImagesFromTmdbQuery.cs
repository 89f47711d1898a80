/*
 * Requests the cast credits of one TMDB season instead of the whole show. It reuses the base query
 * and only changes the target URL.
 */
using MIROVIA.DataAccess.Infra;
using Newtonsoft.Json;

namespace MIROVIA.DataAccess
{
    public class GetShowSeasonCastImagesFromTmdbQuery : GetShowCastImagesFromTmdbQuery
    {
        private readonly int _season;
        
        public GetShowSeasonCastImagesFromTmdbQuery(string tmDbId, int season) : base(tmDbId)
        {
            ThrowsException = true;
            _season = season;
        }

        protected override string GenerateTargetUrl()
        {
            // With id "1399" and season 2, this gives ".../tv/1399/season/2/credits?api_key=...".
            return TmdbQueryBase.TmdbBaseApiUrl + "tv/" + _tmDbId + "/season/" + _season.ToString() + "/credits?api_key=" + TmdbQueryBase.TmDbApiKey;
        }
    }
}
