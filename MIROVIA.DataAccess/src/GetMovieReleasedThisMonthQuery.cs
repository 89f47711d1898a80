/*
 * Builds a request for the movie release calendar starting at the current UTC date shifted by a
 * month offset, and returns the remote movies ranked by rating. The constructor switches off
 * caching, ETag handling and the connected-user requirement. ExecuteLocalAsync yields null and
 * SaveLocalAsync stores nothing, so the movie list itself only ever comes from ExecuteRemoteAsync.
 */
namespace MIROVIA.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using MIROVIA.DataAccess.Infra;
    using MIROVIA.Domain;

    public class GetMovieReleasedThisMonthQuery : StandardQueryBase<List<MovieInfo>>
    {
        private readonly int _monthDelta;

        public GetMovieReleasedThisMonthQuery(bool extended, int monthDelta = 0)
        {
            DisableWriteToPersistentCache = true;
            DisableReadFromCache = true;
            DisableEtagManagement = true;
            this.GetParameters.Add("limit", "20");
            this.NeedAConnectedUser = false;
            if (extended)
            {
                this.GetParameters.Add("extended", "full");
            }
            this._monthDelta = monthDelta;
        }

        /// <summary>
        /// The date is computed on each access, so a monthDelta of -1 asks for the 31 days starting
        /// one month before today (UTC), formatted yyyy-MM-dd.
        /// </summary>
        protected override string UriSuffix => $@"calendars/all/movies/{DateTime.UtcNow.AddMonths(this._monthDelta).ToString("yyyy-MM-dd")}/31";

        protected override async Task<List<MovieInfo>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var toReturn = await this.ExecuteGetAsync<List<MovieReleasedThisMonthResponseDto>>(cancellationToken).ConfigureAwait(false);
            return toReturn.OrderByDescending(s => s.movie.rating)
                .Take(50)
                .Select(p => p.movie.ToMovieInfo())
                .ToList();
        }

        protected override Task<List<MovieInfo>> ExecuteLocalAsync()
        {
            return Task.FromResult<List<MovieInfo>>(null);
        }

        protected override Task SaveLocalAsync(List<MovieInfo> remoteList)
        {
            return TaskFromResulTrueCache;
        }
    }
}
