/*
 * Picks the best image of one type for one show from a list of images. The pick runs through
 * preference tiers: a TMDB image first, then one in the user's data language or language "00",
 * then an English one, then any image of that type. The overloads with fallbacks repeat the whole
 * pick for each fallback type, in order, until one matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MIROVIA.Core.Common;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers;

namespace MIROVIA.Common
{
    public static class ListOfImageExtensions
    {
        public static ShowImage FirstOfType(this IEnumerable<ShowImage> input, string tvDbShowId, ShowImageType targetType, ShowImageType fallbackType)
        {
            return FirstOfType(input, tvDbShowId, targetType, new List<ShowImageType> { fallbackType });
        }

        /// <summary>
        /// Returns the first match from the target type and then the fallbacks in order, or null
        /// when no type matches.
        /// </summary>
        public static ShowImage FirstOfType(this IEnumerable<ShowImage> input, string tvDbShowId, ShowImageType targetType, List<ShowImageType> fallbackType)
        {
            var val = FirstOfType(input, tvDbShowId, targetType);
            if (val != null) return val;
            for (var i = 0; i < fallbackType.Count; i++)
            {
                var fallback = fallbackType[i];
                val = FirstOfType(input, tvDbShowId, fallback);
                if (val != null)
                    return val;
            }

            return null;
        }

        /// <summary>
        /// extraPredicate narrows every tier. Without it, all images pass.
        /// </summary>
        public static ShowImage FirstOfType(this IEnumerable<ShowImage> input, string tvDbShowId, ShowImageType targetType, Predicate<ShowImage> extraPredicate = null)
        {
            if (extraPredicate == null) extraPredicate = _ => true;

            // When English-only data is set, the tier for the user's language is skipped.
            var onlyShowEn = LocalSettingsService.Instance.Data_UseEnglishDataTranslations;

            //con la consulta a fanart.tv recibimos las imágenes ordenadadas unas por likes, y otras por season.

            var orderedInput = input.OrderByDescending((Func<ShowImage, int>)(targetType switch
            {
                ShowImageType.ShowBackground or
                ShowImageType.Screenshot => si => si.Season,
                _ => si => si.Likes,
            }));

            // TMDB images win regardless of language. For example, a TMDB poster with 10 likes
            // beats an English TVDB poster with 50 likes.
            var toReturn = orderedInput.FirstOrDefault(im => extraPredicate(im) && im.Type == targetType && im.ShowId == tvDbShowId && im.Origin == ShowImageOrigin.TmDb);

            if (!onlyShowEn && toReturn == null)
            {
                var currLanguage = LanguageHelper.GetAppCurrentLanguageIsoCode(LocalSettingsService.Instance.UI_SelectedDataLanguage);
                toReturn = orderedInput.FirstOrDefault(im => extraPredicate(im) && im.Type == targetType && im.ShowId == tvDbShowId && (im.Lang == currLanguage || im.Lang == "00"));
            }

            if (toReturn == null)
                toReturn = orderedInput.FirstOrDefault(im => extraPredicate(im) && im.Type == targetType && im.ShowId == tvDbShowId && im.Lang == "en");

            // Last tier: any language. Null means no image of this type for this show exists.
            if (toReturn == null)
                toReturn = orderedInput.FirstOrDefault(im => extraPredicate(im) && im.Type == targetType && im.ShowId == tvDbShowId);

            return toReturn;
        }

    }
}
