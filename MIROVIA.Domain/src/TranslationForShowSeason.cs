/*
 * Holds one season's title and overview for a show in a given language, identified by ShowId and
 * SeasonNumber.
 */
using System;

namespace MIROVIA.Domain
{
    public class TranslationForShowSeason
    {
        #region Properties

        public string ShowId { get; set; }
        public int SeasonNumber { get; set; }
        public string Title { get; set; }
        public string Overview { get; set; }
        public string Language { get; set; }

        #endregion Properties

        #region Properties

        /// <summary>
        /// Each new instance gets a fresh 32-digit GUID key, so ShowId, SeasonNumber and Language
        /// are not part of the key.
        /// </summary>
        [SQLite.PrimaryKey]
        public string Id { get; set; } = Guid.NewGuid().ToString("N");

        #endregion Properties
    }
}
