/*
 * Turns raw show statuses, genre slugs and rating values into localized display text taken from
 * Translations. Statuses and slugs fall back to their input when no translation matches, and the
 * rating texts build on GetDescriptionForRatingValue.
 */
using System;
using System.Resources;

namespace MIROVIA.i18n
{
    public static class StringHelpers
    {
        public static string ConvertShowStatus(this string s)
        {
            // Matching ignores case. An unknown status is returned with its original casing, and
            // null gives null. "returning serie" and "upcoming" give the same text as "returning
            // series" and "planned".
            return (s?.ToLowerInvariant()) switch
            {
                "returning serie" => Translations.Global_ShowStatus_Returning,
                "returning series" => Translations.Global_ShowStatus_Returning,
                "canceled" => Translations.Global_ShowStatus_Canceled,
                "ended" => Translations.Global_ShowStatus_Ended,
                "in production" => Translations.Global_ShowStatus_InProduction,
                "upcoming" => Translations.Global_ShowStatus_Planned,
                "planned" => Translations.Global_ShowStatus_Planned,
                "released" => Translations.Global_ShowStatus_Released,
                _ => s
            };
        }

        public static string TranslateGenreSlug(this string slug)
        {
            if (slug == null) return string.Empty;

            // For example, "Science-Fiction" looks up "GenreName_science_fiction". A missing or
            // empty resource returns the slug unchanged.
            var trantslation = Translations.ResourceManager.GetString("GenreName_" + slug.Replace("-", "_").ToLowerInvariant());
            if(!string.IsNullOrEmpty(trantslation))
                return trantslation;
            
            return slug;
        }

        public static string GetDescriptionForRatingValue(this int rating)
        {
            // Ratings outside 1 to 10 get an empty description.
            return rating switch
            {
                1 => Translations.Rating_ValueDescription_1,
                2 => Translations.Rating_ValueDescription_2,
                3 => Translations.Rating_ValueDescription_3,
                4 => Translations.Rating_ValueDescription_4,
                5 => Translations.Rating_ValueDescription_5,
                6 => Translations.Rating_ValueDescription_6,
                7 => Translations.Rating_ValueDescription_7,
                8 => Translations.Rating_ValueDescription_8,
                9 => Translations.Rating_ValueDescription_9,
                10 => Translations.Rating_ValueDescription_10,
                _ => string.Empty
            };
        }
        
        public static string GetTextForRatingValue(int rating, string separator = "-")
        {
            // Rating 8 gives "8 - " followed by its description; rating 0 gives "0 - " with a
            // trailing space.
            return $"{rating} {separator} {GetDescriptionForRatingValue(rating)}";
        }

        public static string GetYourRatingTextForRating(int rating)
        {
            // The rating fills placeholder 0 of the format and the description fills placeholder
            // 1.
            return string.Format(Translations.EpisodeDetails_YourRatingFormat, rating, GetDescriptionForRatingValue(rating));
        }

        /// <summary>
        /// Upper-cases the first letter, e.g. "ended" gives "Ended"; null or empty is returned as is.
        /// </summary>
        public static string Capitalize(this string s)
        {
            if (string.IsNullOrEmpty(s)) return s;

            // The upper-casing follows the current culture.
            return char.ToUpper(s[0]) + s.Substring(1);
        }
    }
}
