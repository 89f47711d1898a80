/*
 * Holds a movie response with JSON-style lowercase property names and copies it into a domain
 * MovieInfo. When the nested movie object is present, as in a wrapped response, all fields are
 * taken from it instead of from the outer object. Absent runtime, votes and genres get defaults or
 * leave the target unchanged.
 */
using System;
using System.Linq;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{

    public class GetMovieInfoResponseDto
    {
        public string title { get; set; }
        public string tagline { get; set; }
        public int? year { get; set; }
        public Infra.Ids ids { get; set; }
        public string overview { get; set; }
        public string released { get; set; }
        public int? runtime { get; set; }
        public string certification { get; set; }
        public string network { get; set; }
        public string country { get; set; }
        public string trailer { get; set; }
        public string homepage { get; set; }
        public string status { get; set; }
        public string language { get; set; }
        /// <summary>
        /// Rating is a non-nullable float, so an absent value stays 0.
        /// </summary>
        public float rating { get; set; }
        public int? votes { get; set; }
        public DateTime? updated_at { get; set; }
        public string[] genres { get; set; }
        /// <summary>
        /// Set when the movie is wrapped inside another object; ToMovieInfo then reads only this
        /// inner object.
        /// </summary>
        public GetMovieInfoResponseDto movie { get; set; }

        public MovieInfo ToMovieInfo()
        {
            var newMovieInfo = new MovieInfo();

            if (movie != null)
                movie.FillMovieInfoData(newMovieInfo);
            else
                this.FillMovieInfoData(newMovieInfo);

            return newMovieInfo;
        }

        private void FillMovieInfoData(MovieInfo newMovieInfo)
        {
            newMovieInfo.Title = title;
            newMovieInfo.Year = year;

            newMovieInfo.Overview = overview;

            // A missing runtime becomes 45 minutes.
            newMovieInfo.Runtime = runtime ?? 45; // default is 45 mins for a movie time 
            newMovieInfo.Certification = certification;
            newMovieInfo.Tagline = tagline;

            newMovieInfo.Country = country;
            newMovieInfo.Trailer = trailer;
            newMovieInfo.Homepage = homepage;
            newMovieInfo.Released = released;

            newMovieInfo.Rating = rating;
            // A missing vote count becomes 0.
            newMovieInfo.Votes = votes ?? 0;

            newMovieInfo.UpdatedAt = updated_at;

            newMovieInfo.Language = language;

            // Genres are stored as one semicolon-separated string, for example ["action","drama"]
            // becomes "action;drama". Null genres leave the property untouched.
            if (genres != null) newMovieInfo.Genres = string.Join(";", genres);

            // ids is dereferenced directly, so the source object must carry an ids object.
            newMovieInfo.Id = ids.trakt;
            newMovieInfo.ImdbId = ids.imdb;
            newMovieInfo.TmdbId = ids.tmdb;
            newMovieInfo.SlugId = ids.slug;
        }

    }
}
