/*
 * Stores one user's score for a target item and the time it was given.
 */
using System;

namespace MIROVIA.Domain
{
    public class Rating
    {
        #region Constructors

        public Rating()
        {
        }

        public Rating(int value, DateTime ratedAt, string userId, string targetId)
        {
            this.Value = value;
            this.RatedAt = ratedAt;

            // The id joins user and target with an underscore, so user "42" and target "7" give
            // "42_7", and the same pair always yields the same id. The user id itself is not kept
            // in a separate property.
            this.Id = $"{userId}_{targetId}";
            this.TargetId = targetId;
        }

        #endregion Constructors

        #region Properties

        public string Id { get; set; }

        public string TargetId { get; set; }
        /// <summary>
        /// A float, though the constructor takes an int, which widens implicitly.
        /// </summary>
        public float Value { get; set; }

        public DateTime RatedAt { get; set; }

        #endregion Properties
    }
}
