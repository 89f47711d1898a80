using System;

namespace MIROVIA.Domain
{
    /// <summary>
    /// Represent item to set as watched or not! for shows we only need the Show id
    /// and for all others we need the Show/Movie and the Episode/Movie Ids !
    /// </summary>
    public class ItemToSetAsSeenOrUnseen
    {
        /// <summary>
        /// ShowId alone marks a whole show; episodes add EpisodeId, and movies use MovieId instead.
        /// </summary>
        public string ShowId { get; set; }

        public string EpisodeId { get; set; }

        public bool IsSeen { get; set; }

        /// <summary>
        /// Time the item was watched; null leaves it unset.
        /// </summary>
        public DateTime? When { get; set; }

        /// <summary>
        /// Episode and season numbers are nullable because whole-show and movie items have none.
        /// </summary>
        public int? EpisodeNumber { get; set; }

        public int? SeasonNumber { get; set; }

        /// <summary>
        /// When we mark a show as seen or unseen, we will try to
        /// get the next unseen episode available with the episode number
        /// and vice versa !
        ///
        /// Mainly used for the notification sync !
        /// </summary>
        public int TryToBeSetNumber { get; set; }

        /// <summary>
        /// Refers to the time we need to start synchronize these
        /// items !
        /// </summary>
        public DateTime? CreatedAt { get; set; }

        public string MovieId { get; set; }
    }
}
