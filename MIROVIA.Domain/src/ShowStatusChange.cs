/*
 * Records a change in a show's status from a previous value to a new one, with the time it
 * happened and the show's title and external ids.
 */
using System;

using SQLite;

namespace MIROVIA.Domain
{
    public class ShowStatusChange
    {
        #region Constructors

        public ShowStatusChange()
        {
        }

        public ShowStatusChange(string tvdbId, string title, string newStatus, string previousStatus, string tvdbid, string tmdbid, DateTime updatedat) : this()
        {
            // The key joins the first argument with updatedat's binary form, so the same show and
            // time always give the same key. ToBinary also encodes the DateTime Kind, so one clock
            // time given as Utc and as Local yields two different keys.
            this.Id = tvdbId + (updatedat).ToBinary();
            this.NewStatus = newStatus;
            this.PreviousStatus = previousStatus;
            this.UpdatedAt = updatedat;

            // The first argument (tvdbId) only builds the key; this differently cased parameter
            // (tvdbid) fills TvdbId.
            this.TvdbId = tvdbid;
            this.TmdbId = tmdbid;
            this.Title = title;
        }

        #endregion Constructors

        #region Properties

        [PrimaryKey]
        public string Id { get; set; }
        public string Title { get; set; }
        public DateTime UpdatedAt { get; set; }
        public string NewStatus { get; set; }
        public string PreviousStatus { get; set; }
        public string TvdbId { get; set; }
        public string TmdbId { get; set; }

        #endregion Properties
    }
}
