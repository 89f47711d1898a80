/*
 * Posts a check-in for an episode or a movie to the "checkin" suffix and returns the parsed
 * response. The constructor only stores its arguments. ExecuteRemoteAsync builds the parameter DTO
 * when it runs and posts it. This query's non-success handler throws only on 409 Conflict and does
 * nothing for any other status.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;

namespace MIROVIA.DataAccess.Checkin
{
    public class CheckinMediaItemQuery : StandardWriteQueryBase<CheckinEpisodeResponse>
    {
        private readonly string _episodeId;
        private readonly string _textToShare;
        private readonly MediaItemType _mediaItemType;
        private readonly UserSocialNetwork[] _socialNetworks;

        /// <summary>
        /// episodeId holds a movie id when mediaItemType is Movie.
        /// </summary>
        public CheckinMediaItemQuery(string episodeId, string textToShare, UserSocialNetwork[] socialNetworks, MediaItemType mediaItemType)
        {
            _episodeId = episodeId;
            _textToShare = textToShare;
            _mediaItemType = mediaItemType;
            _socialNetworks = socialNetworks;
        }

        protected override string UriSuffix => "checkin";

        protected override void ManageNonSuccessStatusCode(HttpResponseMessage response, string responseBody, string uri, string cacheKey = "")
        {
            // Turning Conflict into a dedicated exception lets callers tell this case apart from
            // other failed calls.
            if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
                throw new AlreadyOneActiveCheckinException();
        }

        protected override async Task<CheckinEpisodeResponse> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            // The DTO receives the media type, which decides whether the id goes under "movie" or
            // "episode".
            CheckinEpisodeParameterDto parameterDto = new(_episodeId, _textToShare, _socialNetworks, _mediaItemType);
            return await ExecutePostAsync<CheckinEpisodeResponse, CheckinEpisodeParameterDto>(parameterDto, false).ConfigureAwait(false);
        }
    }
}
