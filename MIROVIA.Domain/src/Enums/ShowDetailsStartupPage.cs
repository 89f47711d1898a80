/*
 * Choices of tab for a show's detail view to open on, numbered implicitly from Default = 0.
 */
namespace MIROVIA.Domain.Enums
{
    public enum ShowDetailsStartupPage
    {
        Default,
        EpisodeList,
        Infos,
        News,
        Comments

    }
}
