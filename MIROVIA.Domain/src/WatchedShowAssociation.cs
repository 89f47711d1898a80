/*
 * Marks a show as watched, keyed by the show id, with its last update time. The parameterless
 * constructor assigns a random GUID key and leaves ShowId null, so Id equals ShowId only after the
 * two-argument constructor.
 */
using System;

using SQLite;

namespace MIROVIA.Domain
{
    public class WatchedShowAssociation
    {
        #region Constructors

        public WatchedShowAssociation(string showId, DateTime? lastUpdatedAt)
        {
            this.Id = showId;
            this.ShowId = showId;

            this.LastUpdatedAt = lastUpdatedAt;
        }

        public WatchedShowAssociation()
        {
            this.Id = Guid.NewGuid().ToString("N");
        }

        #endregion Constructors

        #region Properties

        [PrimaryKey]
        public string Id { get; set; }
        public string ShowId { get; set; }
        public DateTime? LastUpdatedAt { get; set; }
        #endregion Properties
    }
}
