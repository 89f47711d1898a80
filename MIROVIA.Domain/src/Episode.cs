/*
 * Describes a TV episode stored in SQLite. Properties marked Ignore are computed when read and are
 * not stored. From the season and episode numbers, title, rating and air date, the class builds
 * display values: an SxxEyy label, a percent rating, aired status and a local air time that is
 * cached on first read.
 */
using SQLite;
using System;
using System.Globalization;

namespace MIROVIA.Domain
{
    public class Episode : ModelBaseWithAllId
    {
        private DateTime? _FirstAiredLocal;

        [Indexed]
        public string ShowId { get; set; }

        public int Season { get; set; }
        public int Number { get; set; }
        public int? AbsoluteNumber { get; set; }
        public int? NumberOfPlays { get; set; }
        public bool IsSeen { get; set; }

        [Ignore]
        public DateTime? LastWatchedAt { get; set; }

        [Ignore]
        public string StandardFormattedNumber
        {
            get
            {
                // Each number is padded to at least two digits. Season 1, episode 5 gives
                // "S01E05". Season 12, episode 105 gives "S12E105".
                return "S" + Season.ToString("00", CultureInfo.InvariantCulture) + "E" +
                       Number.ToString("00", CultureInfo.InvariantCulture);
            }
        }

        [Ignore]
        public bool IsTitleUnknow
        {
            get
            {
                // A title that is "TBA", null or empty counts as unknown.
                return Title == "TBA" || string.IsNullOrEmpty(Title);
            }
        }

        public string Title { get; set; }
        public string Overview { get; set; }
        public float Rating { get; set; }
        public int Votes { get; set; }

        [Ignore]
        public string RatingPercent
        {
            get
            {
                // The rating is multiplied by ten and truncated toward zero, so 7.86 gives "78%".
                return ((int)(Rating * 10)) + "%";
            }
        }

        [Ignore]
        public bool IsRatingAvailable
        {
            get
            {
                return Votes > 0;
            }
        }

        [Indexed]
        public DateTime? FirstAired { get; set; }

        [Ignore]
        public DateTime FirstAiredLocal
        {
            // The value is computed once and cached, so a later change to FirstAired does not show
            // up here. A null FirstAired gives default(DateTime) converted to local time.
            get => _FirstAiredLocal ??= FirstAired.GetValueOrDefault().ToLocalTime();
        }

        [Ignore]
        public bool IsAired
        {
            get
            {
                if (FirstAired.HasValue)
                {
                    // FirstAired is compared against UtcNow, so it is treated as UTC. A missing
                    // date counts as not aired.
                    return FirstAired.Value < DateTime.UtcNow;
                }
                return false;
            }
        }

        public DateTime? UpdatedAt { get; set; }

        [Ignore]
        public string Screenshot
        {
            get
            {
                // Returns null when no still path is stored. Otherwise the path is appended to the
                // TMDB original-size image base.
                if (string.IsNullOrEmpty(ScreeenShotStillPath))
                {
                    return null;
                }
                return "http://image.tmdb.org/t/p/original" + ScreeenShotStillPath;
            }
        }

        public string ScreeenShotStillPath { get; set; }
        public static string EmptyTitlePlaceHolder { get => "TBA"; }

        private long? _idAsLong;
        [Ignore]
        public long IdAsLong => _idAsLong ??= long.TryParse(Id, out var regularId) ? regularId : 0;
        public int Runtime { get; set; }
        public override string ToString() => $"{StandardFormattedNumber} - {Title}";
    }
}
