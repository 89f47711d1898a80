/*
 * One entry of a user's viewing history, stored in SQLite under Id, carrying episode and show
 * details and the time it was watched. Members marked Ignore, such as the screenshot path,
 * translations and derived strings, are not stored, so they are empty on rows read back from the
 * table.
 */
using System;
using System.Collections.Generic;

using SQLite;

using MIROVIA.Domain.Enums;

namespace MIROVIA.Domain
{
    public class UserHistoryItem
    {
        #region Properties

        [PrimaryKey]
        public string Id { get; set; }
        /// <summary>Filled by the friends' history; not stored.</summary>
        [Ignore]
        public EpisodeScreenshot EpisodeScreenshot { get; set; }
        [Ignore]
        public List<EpisodeTranslation> Translations { get; set; }
        public string ShowId { get; set; }
        public int Season { get; set; }
        public int Number { get; set; }
        public string Title { get; set; }
        public string ShowTitle { get; set; }
        public DateTime? WatchedAt { get; set; }

        public DateTime WatchedAtLocalTime
        {
            get
            {
                // A null WatchedAt becomes DateTime.MinValue before conversion. ToLocalTime treats
                // Utc and Unspecified values as UTC and returns Local values unchanged.
                return this.WatchedAt.GetValueOrDefault().ToLocalTime();
            }
        }

        public string Action { get; set; }

        [Ignore]
        public string Screenshot
        {
            get
            {
                // An empty or missing still path gives null instead of a bare base URL.
                if (String.IsNullOrEmpty(this.ScreeenShotStillPath))
                    return null;

                // Appends the still path to a fixed TMDB base for images 780 pixels wide; no slash
                // is inserted, so the path needs its own leading slash.
                return "http://image.tmdb.org/t/p/w780" + this.ScreeenShotStillPath;
            }
        }

        [Ignore]
        public string ScreeenShotStillPath { get; set; }

        public string Overview { get; set; }
        public float Rating { get; set; }
        public int Votes { get; set; }
        public string EpisodeId { get; set; }


        [Ignore]
        public string RatingPercent
        {
            // The rating times ten, truncated, so 7.99 gives "79%".
            get { return ((int)(this.Rating * 10f)).ToString() + "%"; }
        }

        public string UserId { get; set; }
        public string ShowTvDbId { get; set; }
        public string ShowTmDbId { get; set; }

        public DateTime? FirstAired { get; set; }
        public int? AbsoluteNumber { get; set; }
        /// <summary>
        /// Stored as the enum's implicit number.
        /// </summary>
        public MediaItemType Type { get; set; }

        #endregion Properties
    }
}
