/*
 * Shapes for TMDB person details and their combined movie and TV credits, filled by
 * Newtonsoft.Json. The snake_case property names match the JSON keys, and ShowTmdbId is mapped
 * explicitly from "id". Computed members turn the raw data into display values: a popularity
 * percentage, full image URLs, a release year and a movie-or-show check. [Ignore] keeps the URL
 * properties out of SQLite table mapping.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Linq;

namespace MIROVIA.DataAccess.People
{
    public class TmdbPeopleDetails
    {
        public bool adult { get; set; }
        public object[] also_known_as { get; set; }
        public string biography { get; set; }
        public string birthday { get; set; }
        public string deathday { get; set; }
        public int gender { get; set; }
        public string homepage { get; set; }
        public int id { get; set; }
        public string imdb_id { get; set; }
        public string name { get; set; }
        public string place_of_birth { get; set; }
        public float popularity { get; set; }
        public string profile_path { get; set; }
        public Combined_Credits combined_credits { get; set; }

        public string RatingPercent
        {
            get
            {
                // Multiplies by ten and truncates toward zero: popularity 7.38 gives 73, shown as
                // "73%"; values above 10 exceed 100%.
                return ((int)(popularity * 10)).ToString() + "%";
            }
        }
        [Ignore]
        public string ProfileUrl
        {
            get
            {
                // A null path gives a null URL; otherwise the path is appended to the h632-size
                // image prefix.
                if (profile_path != null)
                {
                    return "http://image.tmdb.org/t/p/h632" + profile_path;
                }
                else
                {
                    return null;
                }
            }
        }

        public bool IsHomePagePresent
        {
            get
            {
                return !string.IsNullOrEmpty(homepage);
            }
        }

        public override string ToString()
        {
            return name;
        }
    }
    public class Combined_Credits
    {
        public TmdbPerson[] cast { get; set; }
        public TmdbPerson[] crew { get; set; }
    }


    public class TmdbPerson
    {
        public bool adult { get; set; }
        public string character { get; set; }
        public string credit_id { get; set; }
        [JsonProperty("id")]
        public int ShowTmdbId { get; set; }
        public string original_title { get; set; }
        public string poster_path { get; set; }

        public string release_date { get; set; }
        /// <summary>
        /// Lazily computes the year and caches it in _releaseYear, so changing the dates after the
        /// first read has no effect. release_date is preferred over first_air_date, and only the
        /// text before the first '-' is parsed: "2014-11-07" gives 2014. Both dates null, or
        /// unparseable text such as an empty string, gives -1000.
        /// </summary>
        public int ReleaseYear
        {
            get
            {
                if (release_date == null && first_air_date == null)
                {
                    _releaseYear = -1000;
                }
                if (null == _releaseYear)
                {
                    int year;
                    if (int.TryParse((release_date ?? first_air_date).Split('-').FirstOrDefault(), out year))
                    {
                        _releaseYear = year;
                    }
                    else
                    {
                        _releaseYear = -1000;
                    }

                }
                return _releaseYear.Value;
            }
        }
        public string title { get; set; }
        public string media_type { get; set; }
        public int episode_count { get; set; }
        public string first_air_date { get; set; }
        public string name { get; set; }
        public string original_name { get; set; }

        public string department { get; set; }
        public string job { get; set; }

        private int? _releaseYear;
        /// <summary>
        /// A null name returns original_title; otherwise it returns original_name, not name itself.
        /// </summary>
        public string NameToDisplay
        {
            get
            {
                if (name == null)
                {
                    return original_title;
                }
                else
                {
                    return original_name;
                }
            }
        }
        [Ignore]
        public string PosterUrl
        {
            get
            {
                // Unlike ProfileUrl there is no null check, so a null poster_path yields just the
                // w342 prefix.
                return "http://image.tmdb.org/t/p/w342" + poster_path;

            }
        }

        public bool IsMovie
        {
            get
            {
                // The comparison is exact and case-sensitive, and IsShow is its plain negation, so
                // any other media_type, including null, counts as a show.
                return "movie".Equals(media_type);
            }
        }

        public bool IsShow
        {
            get
            {
                return !IsMovie;
            }
        }

        public override string ToString()
        {
            // Produces, for example, "movie : Title" when there is no job, or "tv : Name :
            // Director" when there is one.
            if (string.IsNullOrEmpty(job))
            {
                return $"{media_type} : {NameToDisplay}";
            }
            else
            {
                return $"{media_type} : {NameToDisplay} : {job}";
            }
        }
    }
}
