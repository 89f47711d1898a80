/*
 * Pairs a show id with an optional last-update time, and supplies an equality comparer that treats
 * two pairs as the same item when their ids match case-insensitively.
 */
using System;
using System.Collections.Generic;
using MIROVIA.Domain;

namespace MIROVIA.Core.DataManagement
{
    struct MediaItemWithLastUpdateDate
    {
        public MediaItemWithLastUpdateDate(string showId, DateTime? lastUpdatedAt)
        {
            this.ShowId = showId;
            this.LastUpdatedAt = lastUpdatedAt;
        }
        
        public string ShowId { get; }
        
        public DateTime? LastUpdatedAt { get; }
    }

    class MediaItemWithLastUpdateDateComparer : IEqualityComparer<MediaItemWithLastUpdateDate>
    {
        internal static readonly MediaItemWithLastUpdateDateComparer Instance = new MediaItemWithLastUpdateDateComparer();
        
        /// <summary>
        /// LastUpdatedAt is ignored, so "ABC" with a date equals "abc" with null, and a HashSet
        /// using this comparer keeps whichever was added first.
        /// </summary>
        public bool Equals(MediaItemWithLastUpdateDate x, MediaItemWithLastUpdateDate y)
        {
            return String.Equals(x.ShowId, y.ShowId, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(MediaItemWithLastUpdateDate obj)
        {
            // A null id is hashed as the empty string, because
            // StringComparer.OrdinalIgnoreCase.GetHashCode throws on null.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.ShowId ?? string.Empty);
        }
    }
}
