/*
 * Holds row shapes over the SQLite Episode table, plain carriers for toast and image data, and
 * DTOs that turn a remote season payload into ShowSeason and Episode objects. Several classes map
 * the same Episode table, each reading a subset of columns or adding one to Episode. ToShowSeason
 * orders its episodes by descending number and converts each through ToEpisode, passing
 * howMuchEpisodeBefore along unchanged.
 */
using System;
using System.Linq;
using MIROVIA.DataAccess.Season;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Season
{
    /// <summary>
    /// Episode plus translated fields; ToString still uses the original Title, not TitleTranslated.
    /// </summary>
    [SQLite.Table("Episode")]
    public class EpisodeTranslated : Episode
    {
        public string OverviewTranslated { get; set; }
        public string TitleTranslated { get; set; }
        public override string ToString()
        {
            return StandardFormattedNumber + " - " + Title;
        }
    }

    /// <summary>
    /// A narrow projection reading only ShowId and Season from Episode rows.
    /// </summary>
    [SQLite.Table("Episode")]
    public class ShowsLastReleasedSeason
    {
        public string ShowId { get; set; }
        public int Season { get; set; }
        public override string ToString()
        {
            return ShowId + " - " + Season;
        }
    }

    /// <summary>
    /// A light projection of Episode rows whose FirstAired column carries an SQLite index
    /// attribute. ToString for season 2, number 5, show "abc" gives "2x5 - abc".
    /// </summary>
    [SQLite.Table("Episode")]
    public class EpisodesLight : ModelBaseWithAllId
    {
        public string ShowId { get; set; }
        public int Season { get; set; }
        public int Number { get; set; }
        public bool IsWatched { get; set; }
        [SQLite.Indexed]
        public DateTime? FirstAired { get; set; }
        public override string ToString()
        {
            return Season + "x" + Number + " - " + ShowId;
        }
    }

    /// <summary>
    /// The full Episode shape plus a LastWatchedAt value.
    /// </summary>
    [SQLite.Table("Episode")]
    public class EpisodeWithWatchedAt : Episode
    {
        public DateTime? LastWatchedAt { get; set; }
    }


}

namespace MIROVIA.DataAccess.Season
{
    public class ImageUrlAndTvDbId
    {
        public string ShowId { get; set; }
        public string Url { get; set; }
    }

    public class ToastInformationForIncomingEpisodeWithUrl: ToastInformationForIncomingEpisode
    {
        public string Url { get; set; }
    }

    public class ToastInformationForIncomingEpisode
    {
        public string EpisodeId { get; set; }
        public DateTime FirstAired { get; set; }
        public string ShowTitle { get; set; }
        public string EpisodeTitleTranslated { get; set; }
        public string EpisodeTitleOriginal { get; set; }
        /// <summary>
        /// Prefers the translated title and falls back to the original when the translation is null
        /// or empty.
        /// </summary>
        public string EpisodeTitle { get {
                if (String.IsNullOrEmpty(EpisodeTitleTranslated))
                    return EpisodeTitleOriginal;
                else
                    return EpisodeTitleTranslated;
            } }
        public string ShowId { get; set; }
        public int Season { get; set; }
        public int Number { get; set; }
        public int? AbsoluteNumber { get; set; }
        public string ShowTimezone { get; set; }
        public string TvdbId { get; set; }
    }
}

namespace MIROVIA.DataAccess.Season
{
    class ShowSeasonDTO
    {
        public int number { get; set; }
        public ShowSeasonIds ids { get; set; }
        public float? rating { get; set; }
        public int? votes { get; set; }
        public int? episode_count { get; set; }
        public int? aired_episodes { get; set; }
        public string overview { get; set; }
        public string title { get; set; }
        public EpisodeDTO[] episodes { get; set; }

        /// <summary>
        /// Missing rating, votes and counts become 0. The ids object must be present, or this
        /// throws. When episodes is null, Episodes is not assigned here.
        /// </summary>
        public ShowSeason ToShowSeason(string showId, int howMuchEpisodeBefore)
        {
            var toReturn = new ShowSeason()
            {
                ShowId = showId,
                Number = number,
                Rating = rating.GetValueOrDefault(0),
                Votes = votes.GetValueOrDefault(0),
                EpisodeCount = episode_count.GetValueOrDefault(0),
                AiredEpisodes = aired_episodes.GetValueOrDefault(0),
                Title = title,
                Overview = overview,
                Id = ids.trakt
            };
            // Episodes come out in descending number, e.g. 1, 2, 3 becomes 3, 2, 1, and every
            // episode gets the same howMuchEpisodeBefore.
            if (episodes != null)
                toReturn.Episodes =
                    episodes.OrderByDescending(f => f.number).Select(k => k.ToEpisode(showId, howMuchEpisodeBefore))
                        .ToList();

            return toReturn;
        }
    }

    class ShowSeasonIds
    {
        public string trakt { get; set; }
        public string tvdb { get; set; }
        public string tmdb { get; set; }
    }

    class EpisodeDTO
    {
        public int season { get; set; }
        public int number { get; set; }
        public string title { get; set; }
        public ShowSeasonIds ids { get; set; }
        public int? number_abs { get; set; }
        public string overview { get; set; }
        public float? rating { get; set; }
        public int? votes { get; set; }
        public DateTime? first_aired { get; set; }
        public int? runtime { get; set; }

        /// <summary>
        /// Missing rating and votes become 0, as does a missing runtime. With no number_abs,
        /// AbsoluteNumber is howMuchEpisodeBefore plus number for seasons above 0, so 20 before and
        /// episode 3 gives 23. Season 0 gets 0.
        /// </summary>
        public Episode ToEpisode(string showId, int howMuchEpisodeBefore)
        {
            var toReturn = new Episode()
            {
                Season = season,
                Number = number,
                Rating = rating.GetValueOrDefault(0),
                Votes = votes.GetValueOrDefault(0),
                Overview = overview,
                FirstAired = first_aired,
                Runtime = runtime.GetValueOrDefault(),
                ShowId = showId,
                Id = ids.trakt,
                TvdbId = ids.tvdb,
                TmdbId = ids.tmdb,
                AbsoluteNumber = number_abs ?? (season > 0 ? howMuchEpisodeBefore + number : 0)
            };
            // A null or empty title becomes "TBA". This writes to the DTO's own title field too,
            // so the DTO keeps "TBA" afterwards.
            if (String.IsNullOrEmpty(title))
            {
                title = "TBA";
            }

            toReturn.Title = title;
            return toReturn;
        }
    }
}
