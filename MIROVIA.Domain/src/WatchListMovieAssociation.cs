/*
 * Marks a movie as on the watchlist, keyed in SQLite by the movie id itself, with the times it was
 * listed and last updated. The parameterless constructor leaves Id null.
 */
using System;

using SQLite;

namespace MIROVIA.Domain
{
    public class WatchListMovieAssociation : IMovieInfoIdHolder
    {
        #region Constructors

        public WatchListMovieAssociation()
        {
        }

        public WatchListMovieAssociation(string movieId, DateTime? lastUpdatedAt, DateTime? watchlistedAt)
        {
            this.Id = movieId;
            this.LastUpdatedAt = lastUpdatedAt;
            this.WatchlistedAt = watchlistedAt;
        }

        #endregion Constructors

        #region Properties

        [PrimaryKey]
        public string Id { get; set; }
        public DateTime? LastUpdatedAt { get; set; }
        public DateTime? WatchlistedAt { get; set; }

        #endregion Properties
    }
}
