/*
 * Stores a season of a show in SQLite, keyed by Id and indexed by ShowId, with rating, vote and
 * episode counts, and builds labels from them. Its Episodes list is marked Ignore and is not
 * stored.
 */
using System.Collections.Generic;

using SQLite;

namespace MIROVIA.Domain
{
    public class ShowSeason
    {
        #region Properties

        [PrimaryKey]
        public string Id { get; set; }
        [Indexed]
        public string ShowId { get; set; }
        public int Number { get; set; }
        public float Rating { get; set; }

        public int Votes { get; set; }

        public int EpisodeCount { get; set; }
        public int AiredEpisodes { get; set; }
        public string NumberLabel
        {
            get
            {
                // Number 3 gives "S3", with no zero padding.
                return "S" + this.Number.ToString();
            }
        }
        public string RatingPercent
        {
            // The rating times ten, truncated, so 8.47 gives "84%".
            get { return ((int)(this.Rating * 10f)).ToString() + "%"; }
        }

        public float RatingRounded
        {
            get
            {
                // Truncates to one decimal rather than rounding, so 8.47 becomes 8.4, not 8.5.
                return (int)(this.Rating * 10f) / 10f;
            }
        }

        public bool IsRatingAvailable
        {
            get
            {
                // A rating counts as available only once at least one vote exists.
                return this.Votes > 0;
            }
        }

        [Ignore]
        public List<Episode> Episodes { get; set; }
        public string Overview { get; set; }
        public string Title { get; set; }

        #endregion Properties
    }
}
