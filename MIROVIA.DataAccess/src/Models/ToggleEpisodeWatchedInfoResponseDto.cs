/*
 * Deserialization targets for a response reporting counts of added and deleted seasons, episodes,
 * shows and movies, plus the items that were not found.
 */
using MIROVIA.DataAccess.Infra;

namespace MIROVIA.DataAccess.Models
{
#pragma warning disable CA1707 // (Underscores is used to respect TraktTV)
#pragma warning disable IDE1006 // Naming Styles

    class ToggleEpisodeWatchedInfoResponseDto
    {
        public ChangedItemsDto added { get; set; }
        public ChangedItemsDto deleted { get; set; }
        public Not_Found not_found { get; set; }
    }

    class ChangedItemsDto
    {
        /// <summary>
        /// Each count is nullable, so a kind missing from the response stays null rather than
        /// becoming 0.
        /// </summary>
        public int? seasons { get; set; }
        public int? episodes { get; set; }
        public int? shows { get; set; }
        public int? movies { get; set; }
    }

    class Not_Found
    {
        public ItemWithIds[] movies { get; set; }
        public ItemWithIds[] shows { get; set; }
        public ItemWithIds[] episodes { get; set; }
        public ItemWithIds[] seasons { get; set; }
    }

#pragma warning restore IDE1006
#pragma warning restore CA1707
}
