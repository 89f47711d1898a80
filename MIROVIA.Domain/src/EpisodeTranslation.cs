/*
 * Holds an episode's translated title and overview under an Id.
 */
using SQLite;

namespace MIROVIA.Domain
{
    [Preserve(AllMembers = true)]
    public class EpisodeTranslation
    {
        public string Id { get; set; }

        public string Title { get; set; }
        public string Overview { get; set; }
    }
}
