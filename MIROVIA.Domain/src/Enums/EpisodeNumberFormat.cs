/*
 * Lists the formats an episode number can be shown in. ShowSettings stores one per show, and the
 * explicit values keep stored numbers stable if members are reordered.
 */
namespace MIROVIA.Domain.Enums
{
    public enum EpisodeNumberFormat
    {
        SeasonAndEpisode = 0,
        Absolute = 1,
        SeasonAndEpisodeLowerCase = 2,
        SeasonAndEpisodeXSeparated = 3,
        SeasonAndEpisodePipeSeparated = 4,
        SeasonAndEpisodeSpaceSeparated = 5,
        AbsoluteWithoutPrefix = 6,
        SeasonDotAbsoluteNumber = 7
    }
}
