/*
 * Describes a person linked to a show, in the cast or crew, with birth and death details, a
 * biography and a profile image.
 */
using System;
using System.Linq;

namespace MIROVIA.Domain
{
    public class ShowPeople : ModelBaseWithId
    {
        #region Fields

        private string _tmdbId;

        #endregion Fields

        #region Properties

        public string SlugId { get; set; }
        public string ShowId { get; set; }
        public string CharacterName { get; set; }
        public string RealName { get; set; }
        public string Birthday { get; set; }
        public string Death { get; set; }
        public string Biography { get; set; }
        public string ImageProfile { get; set; }
        public ShowPeopleType Type { get; set; }

        public string TmdbId
        {
            get { return this._tmdbId?.Split('_')?.LastOrDefault(); }
            // The setter stores the value prefixed with the current ShowId and an underscore,
            // while the getter returns the part after the last underscore. With ShowId "12",
            // setting "99" stores "12_99" and reads back "99". A value containing an underscore
            // reads back only its last piece.
            set => this._tmdbId = $"{this.ShowId}_{value}";
        }

        public string RealId
        {
            // The part of Id after the last underscore, so "12_345" gives "345"; an Id without
            // underscores comes back whole, and a null Id gives null.
            get { return this.Id?.Split('_')?.LastOrDefault(); }
        }

        public string RealTmdbId { get; set; }

        #endregion Properties
    }
}
