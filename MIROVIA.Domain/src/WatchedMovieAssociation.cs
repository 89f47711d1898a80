/*
 * Marks a movie as watched, keyed by the movie id, with its last update and last watch times and a
 * play count. Neither constructor sets Plays, so it stays null until assigned, and the
 * parameterless constructor also leaves Id null.
 */
using System;

using SQLite;

namespace MIROVIA.Domain
{
    public class WatchedMovieAssociation : IMovieInfoIdHolder
    {
        #region Constructors

        public WatchedMovieAssociation()
        {
        }

        public WatchedMovieAssociation(string movieId, DateTime? lastUpdatedAt, DateTime? lastWatchedAt)
        {
            this.Id = movieId;

            this.LastUpdatedAt = lastUpdatedAt;
            this.LastWatchedAt = lastWatchedAt;
        }

        #endregion Constructors

        #region Properties

        [PrimaryKey]
        public string Id { get; set; }
        public DateTime? LastUpdatedAt { get; set; }
        public DateTime? LastWatchedAt { get; set; }
        public int? Plays { get; set; }

        #endregion Properties
    }
}
