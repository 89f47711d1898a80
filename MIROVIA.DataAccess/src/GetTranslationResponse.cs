/*
 * Holds one translation entry as returned by the server (title, overview, language) and turns it
 * into a show or season record, adding the ids the response lacks. The composite Id strings built
 * here give a show, and each of its seasons, one row per language.
 */
using System.Numerics;
using SQLite;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    internal class GetTranslationResponse
    {
        public string title { get; set; }
        public string overview { get; set; }
        public string language { get; set; }

        public TranslationForShow ToTranslationForShow(string showId)
        {
            return new TranslationForShow
            {
                Title = title,
                Overview = overview,
                Language = language,
                ShowId = showId,
                Id = showId+"_"+language
            };
        }

        public TranslationForShowSeason ToTranslationForShowSeason(string showId, int seasonNumber)
        {
            return new TranslationForShowSeason()
            {
                Title = title,
                Overview = overview,
                Language = language,
                ShowId = showId,
                SeasonNumber = seasonNumber,
                Id = showId+"_"+seasonNumber+"_"+language
            };
        }
    }
}
