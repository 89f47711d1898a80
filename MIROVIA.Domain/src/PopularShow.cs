/*
 * Holds a show's title alongside the id kept in TrackTvId.
 */
namespace MIROVIA.Domain
{
    public class PopularShow
    {
        public string TrackTvId { get; set; }
        public string Title { get; set; }
    }
}
