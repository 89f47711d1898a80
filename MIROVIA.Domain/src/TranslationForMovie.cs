/*
 * Holds a movie's title, overview and tagline in one language.
 */
using System;

namespace MIROVIA.Domain
{
    public class TranslationForMovie
    {
        #region Properties

        public string MovieId { get; set; }
        public string Title { get; set; }
        public string Overview { get; set; }
        public string Language { get; set; }
        public string Tagline { get; set; }

        #endregion Properties

        #region Properties

        /// <summary>
        /// Each new instance gets a fresh GUID in 32-digit "N" form. Unless Id is assigned, two
        /// instances for the same movie and language have different keys.
        /// </summary>
        [SQLite.PrimaryKey]
        public string Id { get; set; } = Guid.NewGuid().ToString("N");

        #endregion Properties
    }
}
