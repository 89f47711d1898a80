/*
 * Flattens a show or a movie into one search-result shape, with MediaItemType recording which kind
 * it came from. Each constructor copies the fields that its source has. Fields the source lacks
 * stay at their defaults: Tagline for shows, and Status and AiredEpisodes for movies.
 */
using MIROVIA.Domain.Enums;

namespace MIROVIA.Domain
{
    public class MediaSearchResult : ModelBaseWithAllId
    {
        public MediaSearchResult()
        {
        }

        public MediaSearchResult(ShowInfo showInfo)
        {
            this.Id = showInfo.Id;
            this.Overview = showInfo.Overview;
            Rating = showInfo.Rating;
            this.Status = showInfo.Status;
            this.Title = showInfo.Title;
            this.Year = showInfo.Year;
            AiredEpisodes = showInfo.AiredEpisodes;
            SlugId = showInfo.SlugId;
            TmdbId = showInfo.TmdbId;
            TvdbId = showInfo.TvdbId;
            this.MediaItemType = MediaItemType.Show;
        }

        public MediaSearchResult(MovieInfo movie)
        {
            this.Id = movie.Id;
            this.Overview = movie.Overview;
            Rating = movie.Rating;
            this.Title = movie.Title;
            this.Year = movie.Year;
            Tagline = movie.Tagline;
            SlugId = movie.SlugId;
            TmdbId = movie.TmdbId;
            // MovieInfo has no TvdbId, so the movie's ImdbId is stored in TvdbId. For movie
            // results, read this field as an IMDb id.
            TvdbId = movie.ImdbId;
            this.MediaItemType = MediaItemType.Movie;
        }

        private string _title;
        private string _overview;

        /// <summary>
        /// A null title or overview is replaced with an empty string and stored, so these getters
        /// never return null.
        /// </summary>
        public string Title { get => _title ?? (_title = string.Empty); set => _title = value; }
        public int? Year { get; set; }
        public string Overview { get => _overview ?? (_overview = string.Empty); set => _overview = value; }
        public string Status { get; set; }
        public int? AiredEpisodes { get; set; }
        public string Tagline { get; set; }
        public MediaItemType MediaItemType { get; set; }
        public float? Rating { get; set; }
        /// <summary>
        /// A null rating counts as 0 and gives "0%". A rating of 8.25 gives "82%".
        /// </summary>
        public string RatingPercent => ((int)((Rating ?? 0f) * 10)).ToString() + "%";
    }
}
