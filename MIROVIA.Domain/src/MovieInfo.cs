/*
 * Describes a movie stored in SQLite. The release date is kept as a yyyy-MM-dd string, and display
 * values are derived from it and from the rating, trailer and genre fields. ReleasedAt,
 * ReleasedDisplayable and GenresEnumerables parse once and cache the result in a private field, so
 * a later change to Released or Genres does not reach them. The rating helpers multiply the score
 * by ten to make a percent, or format it with two decimals.
 */
using System;
using System.Globalization;
using System.Linq;
using SQLite;

namespace MIROVIA.Domain
{
    public class MovieInfo : ModelBaseWithId
    {
        public string TmdbId { get; set; }

        public string ImdbId { get; set; }

        public string SlugId { get; set; }

        public string Title { get; set; }

        public string Tagline { get; set; }

        public int? Year { get; set; }

        public string Overview { get; set; }

        private DateTime? _releasedAt;

        [Ignore]
        public DateTime ReleasedAt
        {
            get
            {
                if (!_releasedAt.HasValue)
                {
                    // Only the exact yyyy-MM-dd form parses. AssumeUniversal reads it as UTC
                    // midnight and returns it converted to local time. Any other input, including
                    // null, gives DateTime.MinValue, and because the cache check is HasValue, that
                    // failure is also cached and never retried.
                    _releasedAt = DateTime.TryParseExact(this.Released, "yyyy-MM-dd", CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal, out var parsedDate)
                        ? parsedDate
                        : DateTime.MinValue;
                }
                return _releasedAt.Value;
            }
        }

        public string Released { get; set; }

        private string _releaseDisplayable;

        [Ignore]
        public string ReleasedDisplayable
        {
            get
            {
                // The cache check is IsNullOrEmpty, so when the result is empty (for example,
                // Released is null) the work is redone on every read.
                if (string.IsNullOrEmpty(_releaseDisplayable))
                {
                    if (DateTime.TryParseExact(this.Released, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var parsedDate))
                    {
                        // Formats with the current culture's long date pattern, removes the
                        // weekday name, then trims leading commas and spaces, so "Weekday, Month
                        // D, Year" becomes "Month D, Year".
                        _releaseDisplayable = parsedDate.ToString("D").Replace(CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(parsedDate.DayOfWeek), string.Empty).TrimStart(", ".ToCharArray());
                    }
                    else
                    {
                        // A Released value that does not parse is shown exactly as stored.
                        _releaseDisplayable = Released;
                    }
                }
                return _releaseDisplayable;
            }
        }

        public int Runtime { get; set; }
        public string Certification { get; set; }
        public string Country { get; set; }
        public string Trailer { get; set; }
        public int? CommentsCount { get; set; }

        private const string FallbackTrailerUrl = "http://google.com";

        public string TrailerToEmbed
        {
            get
            {
                // Only null falls back to the URL. An empty Trailer goes through Replace and comes
                // back empty.
                if (Trailer == null)
                {
                    return FallbackTrailerUrl;
                }
                // Turns a watch link into an embed link: ".../watch?v=abc" becomes
                // ".../embed/abc".
                return Trailer.Replace("watch?v=", "embed/");
            }
        }

        /// <summary>
        /// True when Trailer is null or empty, or when Trailer already equals the fallback URL.
        /// </summary>
        public bool IsTrailerEmpty => string.IsNullOrEmpty(Trailer) || FallbackTrailerUrl.Equals(TrailerToEmbed);

        public string Homepage { get; set; }

        public float? RatingTmdb { get; set; }

        public int? VotesTmdb { get; set; }

        public string RatingTmdbPercent
        {
            get
            {
                // A null TMDB rating counts as 0. A rating of 6.5 gives "65%".
                return ((int)((RatingTmdb ?? 0f) * 10)) + "%";
            }
        }

        public string RatingTmdbFormatted
        {
            get
            {
                // F2 uses the current culture's decimal separator. A rating of 7 gives "7.00", and
                // null gives "0.00".
                return (RatingTmdb ?? 0f).ToString("F2");
            }
        }

        private string[] _genresEnumerables;
        public float Rating { get; set; }

        public int Votes { get; set; }

        public string RatingPercent
        {
            get
            {
                return ((int)(Rating * 10)) + "%";
            }
        }

        public string RatingFormatted
        {
            get
            {
                return Rating.ToString("F2");
            }
        }

        public DateTime? UpdatedAt { get; set; }
        public string Genres { get; set; }

        [Ignore]
        public string[] GenresEnumerables
        {
            get
            {
                if (_genresEnumerables == null)
                {
                    if (!string.IsNullOrEmpty(Genres))
                    {
                        // Genres is a semicolon-separated list that is upper-cased before
                        // splitting, so "action;drama" gives {"ACTION", "DRAMA"}.
                        var genresSplited = Genres.ToUpperInvariant().Split(';');
                        _genresEnumerables = genresSplited.Select(g => g).ToArray();
                    }
                    else
                    {
                        // When Genres is missing, the result is a one-element array holding an
                        // empty string, not an empty array, so callers see a Length of 1.
                        _genresEnumerables = new string[] { string.Empty };
                    }
                }

                return _genresEnumerables;
            }
        }

        public string Language { get; set; }

        public string OrignalName { get; set; }

        public int? Budget { get; set; }

        public override string ToString() => Title + " - " + Id;
    }
}
