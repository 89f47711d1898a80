/*
 * Builds the display label for an episode number in the format chosen in local settings. Season,
 * episode and absolute number come from an Episode, a NextEpisodeToSee or raw values. The two
 * object overloads pass nulls through for a null argument. The three-value overload picks the
 * format, fills a missing absolute number where it can, and fills the matching translated
 * template.
 */
using MIROVIA.Core.Common;
using MIROVIA.DataAccess.Models;
using MIROVIA.Domain;
using MIROVIA.i18n;

namespace MIROVIA.Core.Helpers
{
    public class EpisodeNumberFormatter
    {
        /// <summary>
        /// A null episode gives all-null values, which ends in an empty string through the
        /// SeasonAndEpisode fallback.
        /// </summary>
        public static string FormatEpisodeNumber(Episode episode)
        {
            return FormatEpisodeNumber(episode?.Season, episode?.Number, episode?.AbsoluteNumber);
        }

        public static string FormatEpisodeNumber(NextEpisodeToSee episode)
        {
            return FormatEpisodeNumber(episode?.Season, episode?.Number, episode?.AbsoluteNumber);
        }

        public static string FormatEpisodeNumber(int? season, int? episode, int? absoluteNumber)
        {
            var preferedEpisodeFormat = LocalSettingsService.Instance.Display_EpisodeNumberFormat;

            // Without an absolute number, a season-1 episode number serves as one (season 1
            // episode 7 gives 7). Other seasons fall back to SeasonAndEpisode, so season 2 episode
            // 5 with an Absolute preference is shown as season 2, episode 5.
            if (!absoluteNumber.HasValue)
            {
                if (season == 1)
                {
                    absoluteNumber = episode;
                }
                else
                {
                    preferedEpisodeFormat = Domain.Enums.EpisodeNumberFormat.SeasonAndEpisode;
                }
            }

            switch (preferedEpisodeFormat)
            {
                case Domain.Enums.EpisodeNumberFormat.Absolute:
                    // absoluteNumber can still be null here (season 1 with no episode number), and
                    // string.Format renders a null argument as empty text.
                    return string.Format(Translations.EpisodeFormat_Absolute, absoluteNumber);

                case Domain.Enums.EpisodeNumberFormat.SeasonAndEpisodeLowerCase:

                    // Every season-and-episode style returns an empty string when either number is
                    // missing, rather than a partial label.
                    if (!season.HasValue || !episode.HasValue)
                    {
                        return string.Empty;
                    }

                    return string.Format(Translations.EpisodeFormat_SeasonAndEpisodeLowerCase, season.Value, episode.Value);

                case Domain.Enums.EpisodeNumberFormat.SeasonAndEpisodeXSeparated:

                    if (!season.HasValue || !episode.HasValue)
                    {
                        return string.Empty;
                    }

                    return string.Format(Translations.EpisodeFormat_SeasonAndEpisodeXSeparated, season.Value, episode.Value);

                case Domain.Enums.EpisodeNumberFormat.SeasonAndEpisodePipeSeparated:

                    if (!season.HasValue || !episode.HasValue)
                    {
                        return string.Empty;
                    }

                    return string.Format(Translations.EpisodeFormat_SeasonAndEpisodePipeSeparated, season.Value, episode.Value);

                case Domain.Enums.EpisodeNumberFormat.SeasonAndEpisodeSpaceSeparated:

                    if (!season.HasValue || !episode.HasValue)
                    {
                        return string.Empty;
                    }

                    return string.Format(Translations.EpisodeFormat_SeasonAndEpisodeSpaceSeparated, season.Value, episode.Value);

                case Domain.Enums.EpisodeNumberFormat.AbsoluteWithoutPrefix:
                    return string.Format(Translations.EpisodeFormat_AbsoluteWithoutPrefix, absoluteNumber);

                case Domain.Enums.EpisodeNumberFormat.SeasonAndEpisode:
                // The default also catches any format value not named in the cases above.
                default:
                    if (!season.HasValue || !episode.HasValue)
                    {
                        return string.Empty;
                    }

                    return string.Format(Translations.EpisodeFormat_SeasonAndEpisode, season.Value, episode.Value);
            }
        }
    }
}
