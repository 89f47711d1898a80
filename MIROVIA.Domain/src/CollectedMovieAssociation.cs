/*
 * Records that a movie is collected. It is stored in SQLite and keyed by the movie id, with
 * optional times for when it was collected and last updated.
 */
using SQLite;
using System;

namespace MIROVIA.Domain
{
    public class CollectedMovieAssociation : IMovieInfoIdHolder
    {
        public CollectedMovieAssociation()
        {
        }

        public CollectedMovieAssociation(string movieId, DateTime? lastUpdatedAt, DateTime? collectedAt)
        {
            Id = movieId;
            LastUpdatedAt = lastUpdatedAt;
            CollectedAt = collectedAt;
        }

        /// <summary>
        /// The movie id is the primary key, so each movie can have at most one row here.
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }

        public DateTime? LastUpdatedAt { get; set; }
        public DateTime? CollectedAt { get; set; }
    }
}
