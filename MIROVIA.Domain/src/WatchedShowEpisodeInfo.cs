/*
 * Stores one watched episode of a show with its last watch time and play count, keyed by a GUID
 * made at construction. ShowId has its own index, and season and episode numbers each sit in a
 * separately named index, so there is no combined season-and-episode index.
 */
using System;

using SQLite;

namespace MIROVIA.Domain
{
    public class WatchedShowEpisodeInfo
    {
        /// <summary>
        /// Set at construction so every instance has a key; the Id setter lets a loaded row replace
        /// it.
        /// </summary>
        private Guid _id = Guid.NewGuid();

        #region Properties

        [PrimaryKey]
        public Guid Id { get { return this._id; } set { this._id = value; } }
        [Indexed]
        public String ShowId { get; set; }
        [Indexed("SeasonNumber_index", 1)]
        public int SeasonNumber { get; set; }
        [Indexed("EpisodeNumber_index", 2)]
        public int EpisodeNumber { get; set; }
        public DateTime? LastWatchedAt { get; set; }
        public int? NumberOfPlays { get; set; }

        #endregion Properties
    }
}
