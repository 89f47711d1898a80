/*
 * Rebuilds the cached MovieInfoOnHome table. One SQL query left-joins MovieInfo with the
 * collection, watchlist, watched, personal recommendation and rating tables, keeping only movies
 * that are collected, watchlisted or watched. The rows are de-duplicated and given a background
 * image URL fetched in the chosen data language. The table is then wiped and refilled inside one
 * transaction, and the list is returned. GetMovieInfoOnHomeLocalQuery reads the table back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace MIROVIA.DataAccess.MovieInfoOnHomes
{
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using Microsoft.Maui.Storage;
    using Newtonsoft.Json;
    using SQLite;
    using MIROVIA.DataAccess.Infra;
    using MIROVIA.DataAccess.InfoOnHomeLocal;
    using MIROVIA.DataAccess.Search;
    using MIROVIA.Domain;
    public class CreateMovieInfoOnHomesLocalQuery : LocalQuery<List<MovieInfoOnHome>>
    {
        protected override async Task<List<MovieInfoOnHome>> ExecuteLocalAsync()
        {
            // Each Is* flag is true when its left join found a row. A recommendation or rating
            // alone does not bring a movie into the result. Ratings join on TargetId, not Id.
            string sql = @"SELECT
                              (r.Id is not null) as IsRated, 
                              r.RatedAt, 
                              (c.Id is not null) as IsCollected,
                              c.CollectedAt, 
                              (pr.Id is not null) as IsRecommended,
                              (wl.Id is not null) as IsWatchlisted,
                              wl.WatchlistedAt,
                              (w.Id is not null) as IsWatched,
                              w.LastWatchedAt as WatchedAt,
                              m.Released as ReleasedAt, m.*, 
                              r.Value as UserRating 
                            FROM 
                              MovieInfo m 
                            LEFT OUTER JOIN 
                              CollectedMovieAssociation c 
                            ON 
                              c.Id = m.Id
                            LEFT OUTER JOIN 
                              WatchListMovieAssociation wl
                            ON 
                              wl.Id = m.Id 
                            LEFT OUTER JOIN 
                              WatchedMovieAssociation w
                            ON 
                              w.Id = m.Id   
                            LEFT OUTER JOIN 
                              PersonalRecommendation pr
                            ON 
                              pr.Id = m.Id   
                            LEFT OUTER JOIN 
                              Rating r
                            ON 
                              r.TargetId = m.Id     
                            WHERE 
                              (c.Id is not null) OR 
                              (wl.Id is not null) OR 
                              (w.Id is not null)";
            var baseItems = (await DbConnectionAsync.QueryAsync<MovieInfoOnHome>(sql)
                            .ConfigureAwait(false)).ToList();
            // Collapses repeated rows, for instance when a join matches more than one row.
            // MovieInfoOnHomeEqualityComparer decides what counts as equal, and Distinct keeps the
            // first occurrence.
            baseItems = baseItems.Distinct(MovieInfoOnHomeEqualityComparer.Instance).ToList();
            // Requests ShowBackground images for every remaining movie Id in one call rather than
            // once per movie.
            var shows = await CreateInfoOnHomesQuery.GetTopLikesImagesOfTypeAsync(_dataLanguage,
                                                                         baseItems.Select(m => m.Id).ToList(),
                                                                         ShowImageType.ShowBackground)
                                                   .ConfigureAwait(false);
            foreach (var item in baseItems)
            {
                if (!string.IsNullOrEmpty(item.ImdbId))
                {
                    // Images are matched by comparing the movie's ImdbId with ShowId; no match
                    // sets ImageUrl to null, while items without an ImdbId keep the value the
                    // query produced.
                    item.ImageUrl = shows.FirstOrDefault(si => si.ShowId == item.ImdbId)?.Url;
                }
            }
            // Deleting and inserting in one transaction means a failure in either step rolls back
            // and leaves the previous rows intact.
            await DbConnectionAsync.RunInTransactionAsync(con =>
            {
                con.Table<MovieInfoOnHome>().Delete(i => true);
                con.InsertAll(baseItems);
            }).ConfigureAwait(false);
            return baseItems;

        }
        private readonly AvailableLanguages _dataLanguage;
        public CreateMovieInfoOnHomesLocalQuery(AvailableLanguages dataLanguage)
        {
            _dataLanguage = dataLanguage;
        }
    }
}
