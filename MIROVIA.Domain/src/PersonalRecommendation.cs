/*
 * Records an item recommended to the user by its id and media type, together with when it was
 * recommended.
 */
using System;
using MIROVIA.Domain.Enums;

namespace MIROVIA.Domain
{
    public class PersonalRecommendation
    {
        #region Constructors

        /// <summary>
        /// Leaves Id null and RecommendedAt null.
        /// </summary>
        public PersonalRecommendation()
        {
        }

        public PersonalRecommendation(string traceID, MediaItemType mediaItemType, DateTime? recommendedAt = null) : this()
        {
            this.Id = traceID;
            this.MediaItemType = mediaItemType;
            // Without an explicit time, the recommendation is stamped with the current UTC time.
            this.RecommendedAt = recommendedAt ?? DateTime.UtcNow;
        }

        #endregion Constructors

        #region Properties

        public string Id { get; set; }

        public MediaItemType MediaItemType { get; set; }

        public DateTime? RecommendedAt { get; set; }

        #endregion Properties
    }
}
