using System;

namespace MIROVIA.Domain
{
    /// <summary>
    /// Represent item to set as hidden or not! for shows we only need the Show id
    /// and for all others we need the Show and the Season Ids !
    /// </summary>
    public class ItemToSetAsHiddenOrNot
    {
        /// <summary>
        /// Always required; SeasonId is read only when the item is a season.
        /// </summary>
        public string ShowId { get; set; }

        public string SeasonId { get; set; }

        /// <summary>
        /// True hides the item, false unhides it.
        /// </summary>
        public bool SetAsHidden { get; set; }

        /// <summary>
        /// Refers to the time we need to start synchronize these
        /// items !
        /// </summary>
        public DateTime? CreatedAt { get; set; }
    }
}
