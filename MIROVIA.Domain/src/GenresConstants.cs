/*
 * Maps display genre names to lowercase slugs, with one static dictionary for shows and one for
 * movies. Each slug is the name lowercased with spaces replaced by hyphens: "Home And Garden"
 * becomes "home-and-garden" and "Science Fiction" becomes "science-fiction". The movie map holds
 * 26 entries and the show map holds 35. The movie map is a strict subset of the show map and lacks
 * Biography, Children, Game Show, Home And Garden, News, Reality, Soap, Special Interest and Talk
 * Show.
 */
using System.Collections.Generic;

namespace MIROVIA.Domain
{
    /// <summary>
    /// Display names are the keys and the default comparer is case-sensitive, so "game show" does
    /// not find "Game Show". Going from a slug back to a name means searching the values. Both
    /// dictionaries are shared static instances, so an added or removed entry affects every caller
    /// in the process.
    /// </summary>
    public static class GenresConstants
    {
        /// <summary>
        /// content = {"action","adventure","animation","anime","biography","children","comedy","crime","documentary","drama","family","fantasy","game-show","history","holiday","home-and-garden","horror","music","musical","mystery","news","none","reality","romance","science-fiction","short","soap","special-interest","sporting-event","superhero","suspense","talk-show","thriller","war","western"}
        /// </summary>
        public static readonly Dictionary<string, string> ShowsGenresNamesAndSlugs = new Dictionary<string, string>()
        {
            { "Action", "action" },
            { "Adventure", "adventure" },
            { "Animation", "animation" },
            { "Anime", "anime" },
            { "Biography", "biography" },
            { "Children", "children" },
            { "Comedy", "comedy" },
            { "Crime", "crime" },
            { "Documentary", "documentary" },
            { "Drama", "drama" },
            { "Family", "family" },
            { "Fantasy", "fantasy" },
            { "Game Show", "game-show" },
            { "History", "history" },
            { "Holiday", "holiday" },
            { "Home And Garden", "home-and-garden" },
            { "Horror", "horror" },
            { "Music", "music" },
            { "Musical", "musical" },
            { "Mystery", "mystery" },
            { "News", "news" },
            { "None", "none" },
            { "Reality", "reality" },
            { "Romance", "romance" },
            { "Science Fiction", "science-fiction" },
            { "Short", "short" },
            { "Soap", "soap" },
            { "Special Interest", "special-interest" },
            { "Sporting Event", "sporting-event" },
            { "Superhero", "superhero" },
            { "Suspense", "suspense" },
            { "Talk Show", "talk-show" },
            { "Thriller", "thriller" },
            { "War", "war" },
            { "Western", "western" }
        };

        /// <summary>
        /// content =  {"action","adventure","animation","anime","comedy","crime","documentary","drama","family","fantasy","history","holiday","horror","music","musical","mystery","none","romance","science-fiction","short","sporting-event","superhero","suspense","thriller","war","western"}
        /// </summary>
        public static readonly Dictionary<string, string> MoviesGenresNamesAndSlugs = new Dictionary<string, string>()
        {
            { "Action", "action" },
            { "Adventure", "adventure" },
            { "Animation", "animation" },
            { "Anime", "anime" },
            { "Comedy", "comedy" },
            { "Crime", "crime" },
            { "Documentary", "documentary" },
            { "Drama", "drama" },
            { "Family", "family" },
            { "Fantasy", "fantasy" },
            { "History", "history" },
            { "Holiday", "holiday" },
            { "Horror", "horror" },
            { "Music", "music" },
            { "Musical", "musical" },
            { "Mystery", "mystery" },
            { "None", "none" },
            { "Romance", "romance" },
            { "Science Fiction", "science-fiction" },
            { "Short", "short" },
            { "Sporting Event", "sporting-event" },
            { "Superhero", "superhero" },
            { "Suspense", "suspense" },
            { "Thriller", "thriller" },
            { "War", "war" },
            { "Western", "western" }
        };
    }
}
