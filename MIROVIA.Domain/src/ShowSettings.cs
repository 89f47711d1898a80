/*
 * Per-show display settings stored in SQLite with the show id as key, holding only the episode
 * number format.
 */
using SQLite;

using MIROVIA.Domain.Enums;

namespace MIROVIA.Domain
{
    public class ShowSettings
    {
        #region Properties

        [PrimaryKey]
        public string ShowId { get; set; }
        public EpisodeNumberFormat EpisodeNumberFormat { get; set; }

        #endregion Properties
    }
}
