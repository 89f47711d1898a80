/*
 * Request body for watch-history calls, with one array per item kind plus raw numeric ids. Each
 * item carries an id and an optional time it was watched.
 */
using System;
using MIROVIA.DataAccess.Infra;

namespace MIROVIA.DataAccess
{
    class ManagedWatchedInfoParameterDto
    {
        public ItemWithIdsAndWatchedAt[] movies { get; set; }
        public ItemWithIdsAndWatchedAt[] shows { get; set; }
        public ItemWithIdsAndWatchedAt[] episodes { get; set; }
        public ItemWithIdsAndWatchedAt[] seasons { get; set; }
        public long[] ids { get; set; }
    }

    class ItemWithIdsAndWatchedAt : ItemWithIds
    {
        /// <summary>
        /// Allows creating an instance and setting its properties afterwards.
        /// </summary>
        public ItemWithIdsAndWatchedAt()
        {

        }

        /// <summary>
        /// Passes the id to the base constructor; a null watchedAt leaves the timestamp unset.
        /// </summary>
        public ItemWithIdsAndWatchedAt(string traktId, DateTime? watchedAt)
            : base(traktId)
        {
            watched_at = watchedAt;
        }

        public ItemWithIdsAndWatchedAt(string traktId)
            : base(traktId)
        {
        }

        public DateTime? watched_at { get; set; }
    }
}
