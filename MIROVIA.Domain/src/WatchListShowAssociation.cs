/*
 * Marks a show as on the watchlist, keyed by the show id, with its last update time. The
 * parameterless constructor assigns a random GUID key and leaves ShowId null, so Id matches ShowId
 * only after the two-argument constructor.
 */
using System;

using SQLite;

namespace MIROVIA.Domain
{
    public class WatchListShowAssociation
    {
        #region Constructors

        public WatchListShowAssociation()
        {
            this.Id = Guid.NewGuid().ToString("N");
        }

        public WatchListShowAssociation(string showId, DateTime? lastUpdatedAt)
        {
            this.Id = showId;
            this.ShowId = showId;

            this.LastUpdatedAt = lastUpdatedAt;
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
