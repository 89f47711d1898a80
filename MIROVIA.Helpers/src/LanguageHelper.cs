/*
 * Converts between AvailableLanguages and two-letter codes. GetAppCurrentRuntimeLanguage turns the
 * device's UI culture into a value, and GetAppCurrentLanguageIsoCode turns a value into a code.
 * Anything not listed falls to English on both sides. Because three values share "pt", going from
 * value to code and back need not return the same value.
 */
using System.Globalization;
using MIROVIA.Domain;

namespace MIROVIA.Helpers
{
    public static class LanguageHelper
    {
        /// <summary>The two-letter code the services and the translation tables use for a language.</summary>
        public static string GetAppCurrentLanguageIsoCode(AvailableLanguages language)
        {
            switch (language)
            {
                case AvailableLanguages.French: return "fr";
                case AvailableLanguages.Spanish: return "es";
                case AvailableLanguages.Portuguese:
                case AvailableLanguages.Brazil:
                case AvailableLanguages.ShouldUsePortugueseDateFormatsButWithIcelandicText: return "pt";
                case AvailableLanguages.Italian: return "it";
                case AvailableLanguages.Russian: return "ru";
                case AvailableLanguages.Greek: return "el";
                case AvailableLanguages.Polish: return "pl";
                case AvailableLanguages.German: return "de";
                case AvailableLanguages.Hebrew: return "he";
                case AvailableLanguages.Dutch: return "nl";
                // English and any value not listed above give "en".
                default: return "en";
            }
        }

        /// <summary>The language the app runs in, from the current UI culture.</summary>
        public static AvailableLanguages GetAppCurrentRuntimeLanguage()
        {
            var culture = CultureInfo.CurrentUICulture;
            // Uses the UI culture, not CurrentCulture, so the formatting locale does not choose
            // the language.
            switch (culture.TwoLetterISOLanguageName)
            {
                case "fr": return AvailableLanguages.French;
                case "es": return AvailableLanguages.Spanish;
                // A culture name ending in "BR", as "pt-BR", gives Brazil; "pt-PT" or a neutral
                // "pt" gives Portuguese.
                case "pt": return culture.Name.EndsWith("BR") ? AvailableLanguages.Brazil : AvailableLanguages.Portuguese;
                case "it": return AvailableLanguages.Italian;
                case "ru": return AvailableLanguages.Russian;
                case "el": return AvailableLanguages.Greek;
                case "pl": return AvailableLanguages.Polish;
                case "de": return AvailableLanguages.German;
                case "he": return AvailableLanguages.Hebrew;
                case "nl": return AvailableLanguages.Dutch;
                default: return AvailableLanguages.English;
            }
        }
    }
}
