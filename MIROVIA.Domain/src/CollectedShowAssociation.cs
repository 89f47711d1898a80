/*
 * Records that a show is collected in SQLite. The two-argument constructor puts the show id into
 * both the key and ShowId. A row built with the empty constructor gets a generated GUID key.
 */
using SQLite;
using System;

namespace MIROVIA.Domain
{
    public class CollectedShowAssociation
    {
        private string _id;

        public CollectedShowAssociation()
        {
        }

        public CollectedShowAssociation(string showId, DateTime? lastUpdatedAt)
        {
            Id = showId;
            ShowId = showId;
            LastUpdatedAt = lastUpdatedAt;
        }

        /// <summary>
        /// The first read of a null key stores a GUID in "N" format (32 hex digits, no dashes), so
        /// later reads return that same value.
        /// </summary>
        [PrimaryKey]
        public string Id { get => _id ?? (_id = Guid.NewGuid().ToString("N")); set => _id = value; }

        public DateTime? LastUpdatedAt { get; set; }
        public string ShowId { get; set; }
    }
}
