/*
 * Maps one page of remote search hits into domain MediaSearchResult objects. Each hit carries
 * either a show or a movie payload of the same ShowSearchResponseDto shape. The calling query
 * picks ToMovieSearchResult or ToShowSearchResult to match the kind of search it ran.
 */
using System.Collections.Generic;

using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Search
{
    /// <summary>
    /// The hits are the list items themselves, while pagination data is carried through
    /// IPaginatedResult on the same object.
    /// </summary>
    class PerformMediaItemSearchResponseDto : List<PerformMediaItemSearchResponseItemDto>, IPaginatedResult
    {
        public PaginationInfo PaginationInfo { get; set; }
    }

    class PerformMediaItemSearchResponseItemDto
    {
        public string type { get; set; }
        public ShowSearchResponseDto show { get; set; }
        public ShowSearchResponseDto movie { get; set; }

        /// <summary>
        /// Reads only the movie payload, so a hit without one throws on movie.ids. TvdbId falls
        /// back to the IMDb id when tvdb is null, and AiredEpisodes is fixed at 0.
        /// </summary>
        public MediaSearchResult ToMovieSearchResult()
        {
            var toReturn = new MediaSearchResult();
            toReturn.Id = movie.ids.trakt;
            toReturn.TmdbId = movie.ids.tmdb;
            toReturn.SlugId = movie.ids.slug;
            toReturn.TvdbId = movie.ids.tvdb ?? movie.ids.imdb;
            toReturn.Overview = movie.overview;
            toReturn.AiredEpisodes = 0;
            toReturn.Title = movie.title;
            toReturn.Year = movie.year;
            toReturn.Status = movie.status;
            toReturn.Tagline = movie.tagline;
            toReturn.MediaItemType = Domain.Enums.MediaItemType.Movie;
            toReturn.Rating = movie.rating;

            return toReturn;
        }

        /// <summary>
        /// Reads only the show payload. Unlike the movie mapping, TvdbId has no IMDb fallback and
        /// Tagline is not copied.
        /// </summary>
        public MediaSearchResult ToShowSearchResult()
        {
            var toReturn = new MediaSearchResult();
            toReturn.Id = show.ids.trakt;
            toReturn.TmdbId = show.ids.tmdb;
            toReturn.SlugId = show.ids.slug;
            toReturn.TvdbId = show.ids.tvdb;
            toReturn.Overview = show.overview;
            toReturn.AiredEpisodes = show.aired_episodes;
            toReturn.Title = show.title;
            toReturn.Year = show.year;
            toReturn.Status = show.status;
            toReturn.MediaItemType = Domain.Enums.MediaItemType.Show;
            toReturn.Rating = show.rating;

            return toReturn;
        }
    }

    /// <summary>
    /// Shared by show and movie hits; its nullable fields cover values the service may leave out.
    /// </summary>
    class ShowSearchResponseDto
    {
        public string tagline { get; set; }
        public string title { get; set; }
        public string overview { get; set; }
        public int? year { get; set; }
        public string status { get; set; }
        public Ids ids { get; set; }
        public float? rating { get; set; }
        public int? aired_episodes { get; set; }
    }
}
