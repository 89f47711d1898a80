/*
 * Pairs a show identifier with how many of its episodes have aired.
 */
namespace MIROVIA.DataAccess
{
    internal class AiredEpisodeCountForShow
    {
        public string ShowId { get; set; }
        public int NumberOfAiredEpisodes { get; set; }
    }
}
