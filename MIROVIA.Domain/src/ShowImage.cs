/*
 * Describes one image of a show, stored in SQLite under Id, with its kind, source, language,
 * season and like count.
 */
using System;
using SQLite;

namespace MIROVIA.Domain
{
    public class ShowImage
    {
        #region Properties

        [PrimaryKey]
        public string Id { get; set; }

        public string Url { get; set; }
        public string Lang { get; set; }
        public int Season { get; set; }
        public ShowImageType Type { get; set; }
        public string ShowId { get; set; }
        public int Likes { get; set; }
        public ShowImageOrigin Origin { get; set; }

        #endregion Properties
        #region Methods

        public override string ToString()
        {
            // The "G" format prints enum names rather than numbers, giving for example "abc -
            // TvPoster - 12 - 0 - TmDb - " followed by the URL.
            return this.Id + " - " + this.Type.ToString("G") + " - " + this.Likes + " - " + this.Season + " - " + this.Origin.ToString("G") + " - " + this.Url;
        }

        #endregion Methods
    }
}
