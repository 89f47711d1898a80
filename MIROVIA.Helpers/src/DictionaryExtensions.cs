/*
 * Reads string dictionaries without throwing: a null dictionary or a missing key yields the
 * default.
 */
using System.Collections.Generic;

namespace MIROVIA.Helpers
{
    /// <summary>Reads values from a navigation context.</summary>
    public static class DictionaryExtensions
    {
        public static string GetValueOrDefault(this IDictionary<string, string> dico, string key, string defaultValue)
            => dico != null && dico.TryGetValue(key, out var value) ? value : defaultValue;

        /// <summary>
        /// Null as the inner default makes a missing key fail TryParse. "True" and "false" parse;
        /// "1" falls back.
        /// </summary>
        public static bool GetBoolean(this IDictionary<string, string> dico, string key, bool defaultValue)
            => bool.TryParse(dico.GetValueOrDefault(key, null), out var value) ? value : defaultValue;
    }
}
