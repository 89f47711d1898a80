/*
 * Builds paged movie list queries for the popular, anticipated and box-office endpoints. The two
 * subclasses only change the endpoint and pass no year filter. Persistent cache reads and writes
 * and ETag handling are turned off. The local read yields null and the save stores nothing, so
 * every result comes from the remote call, mapped from DTOs to MovieInfo with the server's
 * pagination info attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Trending;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class GetAnticipatedMoviesQuery : GetPopularMoviesQuery
    {

        /// <summary>
        /// An empty years string means no "years" filter is sent.
        /// </summary>
        public GetAnticipatedMoviesQuery(bool extendFull) : base(extendFull, string.Empty) { }


        protected override string UriSuffix => "movies/anticipated/";
    }


    public class GetBoxOfficedMoviesQuery : GetPopularMoviesQuery
    {

        public GetBoxOfficedMoviesQuery(bool extendFull) : base(extendFull, string.Empty) { }


        protected override string UriSuffix => "movies/boxoffice/";
    }



    public class GetPopularMoviesQuery : Infra.StandardQueryBase<TopGenreResultPage>
    {
        

        protected override string UriSuffix => "movies/popular/";

        /// <summary>
        /// Example: Get previous year
        /// </summary>
        public static string TodayDefaultyear => $"{DateTime.Now.Date.AddYears(-1).Year.ToString("D4")}-{DateTime.Now.Date.Year.ToString("D4")}";

        /// <summary>
        /// Static and shared by every instance and subclass; it is read in the constructor, so a
        /// change affects only queries built afterwards.
        /// </summary>
        public static int PageSize { get; set; } = 70;

        public GetPopularMoviesQuery(bool extendFull, string years, string ratings = "", string genres = "", int page = 1)
        {
            DisableWriteToPersistentCache = true;
            DisableReadFromPersistentCache = true;
            DisableEtagManagement = true;



            GetParameters.Add("limit", PageSize.ToString());
            GetParameters.Add("page", page.ToString());
            NeedAConnectedUser = false;


            // Empty filters are omitted, and genres are sent in lowercase.
            if (!string.IsNullOrEmpty(genres)) GetParameters.Add("genres", genres.ToLowerInvariant());
            if (!string.IsNullOrEmpty(years)) GetParameters.Add("years", years);
            if (extendFull) GetParameters.Add("extended", "full");
            if (!string.IsNullOrEmpty(ratings)) GetParameters.Add("ratings", ratings);
        }

        protected override async Task<TopGenreResultPage> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var result = await ExecuteGetAsync<TopPopularMoviesResponseDto>(cancellationToken).ConfigureAwait(false);

            // A null result becomes an empty page: page 1, 10 items per page, zero items and zero
            // pages.
            if (result == null)
                return new TopGenreResultPage(new List<MovieInfo>(),
                    new PaginationInfo() { Page = 1, ItemByPage = 10, TotalNumberOfItems = 0, TotalNumberOfPage = 0 });

            // Each DTO becomes a MovieInfo, and the response's pagination info is passed through
            // unchanged.
            return new TopGenreResultPage(result.Select(p => p.ToMovieInfo()).ToList(), result.PaginationInfo);
        }

        protected override Task<TopGenreResultPage> ExecuteLocalAsync()
        {
            return Task.FromResult<TopGenreResultPage>(null);
        }

        protected override Task SaveLocalAsync(TopGenreResultPage toSave) { return TaskFromResulTrueCache; }
    }
}
