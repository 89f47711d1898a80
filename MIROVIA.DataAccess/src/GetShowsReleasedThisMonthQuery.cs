/*
 * Fetches new shows premiering in a window starting a chosen number of months from now. Results
 * are ranked by rating and kept only in memory. The constructor turns off cache reads, persistent
 * writes and etags, so the local read always gives null and saving writes nothing.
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
    public class GetShowsReleasedThisMonthQuery : StandardQueryBase<List<ShowInfo>>
    {
        private readonly int _monthDelta;

        protected override string UriSuffix
        {
            // The date is computed on each access from the current UTC time shifted by _monthDelta
            // months, so a negative delta looks back. AddMonths keeps the day of month and clamps
            // it for shorter months. The trailing 31 is the calendar endpoint's day span.
            get { return "calendars/all/shows/new/" + DateTime.UtcNow.AddMonths(_monthDelta).ToString("yyyy-MM-dd") + "/31"; }
        }

        public GetShowsReleasedThisMonthQuery(bool extended, int monthDelta = 0)
        {
            DisableWriteToPersistentCache = true;
            DisableReadFromCache = true;
            DisableEtagManagement = true;
            GetParameters.Add("limit", "20");
            NeedAConnectedUser = false;

            // With extended set, the full show details are requested.
            if (extended)
            {
                GetParameters.Add("extended", "full");
            }

            _monthDelta = monthDelta;
        }

        protected override async Task<List<ShowInfo>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var showReleasedThisMonths = await ExecuteGetAsync<List<ShowReleasedThisMonthResponseDto>>(cancellationToken).ConfigureAwait(false);

            // Shows are sorted by rating, highest first, at most 50 are kept, and each is mapped
            // with ToShowInfo. With the constructor's etag setting, the not-modified check does
            // not return null.
            return IsNotModified && !DisableEtagManagement ? null : showReleasedThisMonths?.OrderByDescending(s => s.show.rating).Take(50).Select(p => p.show.ToShowInfo()).ToList();
        }

        protected override Task<List<ShowInfo>> ExecuteLocalAsync()
        {
            return Task.FromResult((List<ShowInfo>)null);
        }

        protected override Task SaveLocalAsync(List<ShowInfo> movies)
        {
            // Returns the shared task from RemoteQueryBase without writing anything.
            return RemoteQueryBase.TaskFromResulTrueCache;
        }
    }

    /// <summary>
    /// Wraps a calendar entry that carries a movie.
    /// </summary>
    internal class MovieReleasedThisMonthResponseDto
    {
        public GetMovieInfoResponseDto movie { get; set; }
    }

    /// <summary>
    /// Wraps a calendar entry that carries a show; ExecuteRemoteAsync reads its show.
    /// </summary>
    internal class ShowReleasedThisMonthResponseDto
    {
        public GetShowInfoResponseDto show { get; set; }
    }
}
