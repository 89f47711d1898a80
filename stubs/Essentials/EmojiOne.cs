// Stands in for the EmojiOne library (no package serves it here): turns the :shortname: codes of the common emoji into their characters.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace EmojiOne
{
    public static class EmojiOne
    {
        private static readonly Dictionary<string, string> _shortnames = new Dictionary<string, string>
        {
            [":smile:"] = "\U0001F604", [":smiley:"] = "\U0001F603", [":grinning:"] = "\U0001F600", [":joy:"] = "\U0001F602",
            [":wink:"] = "\U0001F609", [":blush:"] = "\U0001F60A", [":heart_eyes:"] = "\U0001F60D", [":sob:"] = "\U0001F62D",
            [":cry:"] = "\U0001F622", [":angry:"] = "\U0001F620", [":rage:"] = "\U0001F621", [":scream:"] = "\U0001F631",
            [":thinking:"] = "\U0001F914", [":neutral_face:"] = "\U0001F610", [":sunglasses:"] = "\U0001F60E", [":fire:"] = "\U0001F525",
            [":heart:"] = "\u2764\uFE0F", [":thumbsup:"] = "\U0001F44D", [":+1:"] = "\U0001F44D", [":thumbsdown:"] = "\U0001F44E",
            [":-1:"] = "\U0001F44E", [":clap:"] = "\U0001F44F", [":ok_hand:"] = "\U0001F44C", [":pray:"] = "\U0001F64F",
            [":star:"] = "\u2B50", [":tv:"] = "\U0001F4FA", [":popcorn:"] = "\U0001F37F", [":skull:"] = "\U0001F480",
        };

        private static readonly Regex _shortnameRegex = new Regex(@":[a-z0-9_+\-]+:", RegexOptions.Compiled);

        /// <summary>Replaces each known :shortname: by its emoji; unknown codes stay as written.</summary>
        public static string ShortnameToUnicode(string str, bool unicodeAlt)
            => str == null ? null : _shortnameRegex.Replace(str, m => _shortnames.TryGetValue(m.Value, out var emoji) ? emoji : m.Value);
    }
}
