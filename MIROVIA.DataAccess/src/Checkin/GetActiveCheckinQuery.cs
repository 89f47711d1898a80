/*
 * Reads the current watching item from "users/me/watching". Every cache and ETag path is switched
 * off, so each call reaches the remote. The local read returns null and the save step does
 * nothing. A remote result is reshaped so that a movie check-in carries the same show and episode
 * fields as an episode check-in.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;

namespace MIROVIA.DataAccess.Checkin
{
    public class GetActiveCheckinQuery : StandardQueryBase<CheckinEpisodeResponse>
    {
        protected override string UriSuffix => "users/me/watching";

        public GetActiveCheckinQuery()
        {
            DisableWriteToPersistentCache = true;
            DisableMemoryCache = true;
            DisableReadFromCache = true;
            DisableEtagManagement = true;
        }

        protected override async Task<CheckinEpisodeResponse> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            CheckinEpisodeResponse response = await ExecuteGetAsync<CheckinEpisodeResponse>(cancellationToken).ConfigureAwait(false);
            // A null response is returned unchanged.
            if (response != null)
            {
                // After this assignment, anything that reads watched_at gets the expiry time.
                response.watched_at = response.expires_at;

                // For a movie, the show title becomes the movie title and the episode title
                // becomes the literal "movie", so code that reads show and episode works for both
                // kinds of check-in.
                if (response.show == null && response.movie != null)
                {
                    response.show = new TraktShow { title = response.movie.title };
                    response.episode = new TraktEpisode { title = "movie" };
                }
            }
            return response;
        }

        protected override Task<CheckinEpisodeResponse> ExecuteLocalAsync()
        {
            return Task.FromResult<CheckinEpisodeResponse>(null);
        }

        protected override Task SaveLocalAsync(CheckinEpisodeResponse result)
        {
            return TaskFromResulTrueCache;
        }
    }
}
