/*
 * Builds a paged query for the popular shows endpoint, optionally filtered by years, ratings,
 * genres and networks. Persistent cache reads and writes and ETag handling are off. The local read
 * yields null and the save stores nothing, so every result comes from the remote call, with each
 * DTO mapped to ShowInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using MIROVIA.DataAccess.Trending;
using MIROVIA.Domain;
using MIROVIA.Helpers;

namespace MIROVIA.DataAccess
{
    public class GetPopularShowsQuery : Infra.StandardQueryBase<TopGenreResultPage>
    {
        protected override string UriSuffix => "shows/popular/";

        /// <summary>
        /// Example: Get previous year
        /// </summary>
        public static string TodayDefaultYear => $"{DateTime.Now.Date.AddYears(-1).Year:D4}-{DateTime.Now.Date.Year:D4}";

        /// <summary>
        /// Static and shared by all instances; read at construction, so a change affects only later
        /// queries.
        /// </summary>
        public static int PageSize { get; set; } = 70;


        public GetPopularShowsQuery(bool extendFull, string years, string ratings = "", string genres = "",
            string[] networks = null, int page = 1)
        {
            DisableWriteToPersistentCache = true;
            DisableReadFromPersistentCache = true;
            DisableEtagManagement = true;
            GetParameters.Add("limit", PageSize.ToString());
            GetParameters.Add("page", page.ToString());
            NeedAConnectedUser = false;

            // Null and blank network names are dropped first, so {"A", " ", null} becomes {"A"}.
            networks = networks?.Where(n => !string.IsNullOrWhiteSpace(n)).ToArray();


            // Empty filters are omitted, and genres are sent in lowercase.
            if (!string.IsNullOrEmpty(genres)) GetParameters.Add("genres", genres.ToLowerInvariant());
            if (!string.IsNullOrEmpty(years)) GetParameters.Add("years", years);
            if (extendFull) GetParameters.Add("extended", "full");
            if (!string.IsNullOrEmpty(ratings)) GetParameters.Add("ratings", ratings);
            // Networks are joined with commas. If none are left after filtering, no parameter is
            // sent.
            if (networks != null && networks.Length > 0)
                GetParameters.Add("networks", string.Join(',', networks));
        }

        protected override async Task<TopGenreResultPage> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var result = await ExecuteGetAsync<TopPopularsShowResponseDto>(cancellationToken).ConfigureAwait(false);

            // A null result becomes an empty page flagged successful, with page, page size and
            // totals all zero.
            if (result == null)
                return new TopGenreResultPage(new List<ShowInfo>(),
                    new PaginationInfo
                    {
                        IsSuccessfull = true, TotalNumberOfItems = 0, TotalNumberOfPage = 0, ItemByPage = 0, Page = 0
                    });

            // Each DTO becomes a ShowInfo, and the response's pagination info is passed through.
            return new TopGenreResultPage(result.Select(p => p.ToShowInfo()).ToList(), result.PaginationInfo);
        }

        protected override Task<TopGenreResultPage> ExecuteLocalAsync()
        {
            return Task.FromResult<TopGenreResultPage>(null);
        }

        protected override Task SaveLocalAsync(TopGenreResultPage toSave)
        {
            // Nothing is written; the base's completed task is returned.
            return TaskFromResulTrueCache;
        }
    }
}
