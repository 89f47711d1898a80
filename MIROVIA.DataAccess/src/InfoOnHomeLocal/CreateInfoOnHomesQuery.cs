/*
 * Builds the per-show home screen entries and saves them as the InfoOnHome table. ExecuteAsync
 * reads cached watched progress, hidden items, collection, watchlist, show details, seasons and
 * remaining-episode counts, then takes the union of the watchlisted, watched and collected show
 * ids. It fetches posters for those shows through GetTopLikesImagesOfTypeAsync.
 * CreateForAShowAsync turns each show that has cached details into an InfoOnHome with its ended
 * state, next-episode data and a label, calling SetNoEpisodeLeftLabel when no aired episode is
 * waiting. The finished list replaces the stored table in one transaction and is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Models;
using MIROVIA.DataAccess.Season;
using MIROVIA.DataAccess.strings;
using MIROVIA.Domain;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.Helpers.TimeZones;

namespace MIROVIA.DataAccess.InfoOnHomeLocal
{
    /// <summary>
    /// Holds the settings for one rebuild; the two formatting delegates are handed down to
    /// CreateForAShowAsync so every label uses the caller's date and episode-number style.
    /// </summary>
    public class CreateInfoOnHomesQuery : StandardQueryBase
    {
        /// <summary>
        /// Picks the translated titles in GetAllShowInfosLightFromCacheAsync and the poster
        /// language in GetTopLikesImagesOfTypeAsync.
        /// </summary>
        readonly AvailableLanguages _dataLanguage;
        readonly Func<DateTime, string> _dateFormattingFunc;
        readonly Func<NextEpisodeToSee, string> _episodeNumberFormattingFunc;
        /// <summary>
        /// When false, seasons numbered 0 or below are dropped before the next-episode lookup. The
        /// flag is also passed to the watched-info and episode-left queries so their counts agree.
        /// </summary>
        readonly bool _usesSpecialsEpisodesInEpisodeLeftCount;
        public CreateInfoOnHomesQuery(AvailableLanguages dataLanguage, Func<DateTime, string> dateFormattingFunc, Func<NextEpisodeToSee, string> episodeNumberFormattingFunc, bool usesSpecialsEpisodesInEpisodeLeftCount)
        {
            _dataLanguage = dataLanguage;
            _dateFormattingFunc = dateFormattingFunc;
            _episodeNumberFormattingFunc = episodeNumberFormattingFunc;
            _usesSpecialsEpisodesInEpisodeLeftCount = usesSpecialsEpisodesInEpisodeLeftCount;
        }

        /// <summary>
        /// Loads all inputs first, each traced by perfMon, then builds one entry per show and
        /// persists the whole list. The returned list is the same one written to the database.
        /// </summary>
        public async Task<List<InfoOnHome>> ExecuteAsync()
        {
            using (var perfMon = new PerfMonitor(nameof(CreateInfoOnHomesQuery)))
            {
                var watchedShowInfos = await GetWatchedShowEpisodesQuery.GetWatchedShowInfoFromCacheAsync(_usesSpecialsEpisodesInEpisodeLeftCount).ConfigureAwait(false);
                perfMon.TraceSinceLast(nameof(watchedShowInfos));

                var hiddenShowsAndSeasons = await GetHiddenItemsQuery.GetHiddenShowsAnsSeasonsIdsFromCacheAsync().ConfigureAwait(false);
                perfMon.TraceSinceLast("getHiddenShowsAndSeasons");

                var collectedShowIds = await new GetCollectedShowsQuery("me")
                {
                    DisableRemoteReading = true,
                    ResultWillBeIgnored = false
                }.ExecuteAsync().ConfigureAwait(false);

                perfMon.TraceSinceLast(nameof(collectedShowIds));

                var watchListShowIds = await new GetWatchListShowsQuery("me")
                {
                    DisableRemoteReading = true,
                    ResultWillBeIgnored = false
                }.ExecuteAsync().ConfigureAwait(false);

                perfMon.TraceSinceLast(nameof(watchListShowIds));

                var allDbShowInfos = await GetAllShowInfosLightFromCacheAsync(_dataLanguage).ConfigureAwait(false);
                perfMon.TraceSinceLast(nameof(allDbShowInfos));

                var allShowSeasons = await GetShowSeasonsQuery.GetAllShowsSeasonsFromCacheAsync().ConfigureAwait(false);
                perfMon.TraceSinceLast(nameof(allShowSeasons));

                var allEpisodeLeftByShow = await GetShowSeasonsQuery.GetAllEpisodeLeftByShow(_usesSpecialsEpisodesInEpisodeLeftCount).ConfigureAwait(false);

                perfMon.TraceSinceLast(nameof(allEpisodeLeftByShow));

                // Union already drops exact duplicates; the final Distinct also merges ids that
                // differ only by case, keeping the first seen. Watchlist ids come first, then
                // watched, then collected, and this order becomes the output order.
                var showToGather = watchListShowIds.Select(wA => wA.ShowId)
                    .Union(watchedShowInfos.Select(wA => wA.ShowId))
                    .Union(collectedShowIds.Select(wA => wA.ShowId))
                                .Distinct(StringComparer.OrdinalIgnoreCase).ToList();


                List<GetShowImagesFromFanArtQuery.ShowImageLight> allShowPosterImage;
                // The id mapping and the poster queries run while holding the lock.
                // GetAllShowInfosLightFromCacheAsync takes the same lock itself and is awaited
                // before this block.
                using (await _DbQueryLock.LockAsync())
                {
                    // Posters are keyed by TvDB id, so each id is swapped for its show's TvdbId
                    // when details exist; otherwise the raw id is sent unchanged. Empty ids are
                    // filtered out by GetTopLikesImagesOfTypeAsync.
                    var showToGatherData = showToGather.Select(traktId =>
                    {
                        if (allDbShowInfos.TryGetValue(traktId, out var showInfo) && showInfo != null)
                        {
                            return showInfo.TvdbId;
                        }
                        return traktId;
                    }).ToList();

                    allShowPosterImage = await GetTopLikesImagesOfTypeAsync(_dataLanguage, showToGatherData, ShowImageType.TvPoster).ConfigureAwait(false);
                }

                perfMon.TraceSinceLast(nameof(allShowPosterImage));
                var output = new List<InfoOnHome>();

                // Shows with no cached details row are skipped, so the output can hold fewer
                // entries than showToGather.
                foreach (var showId in showToGather)
                {
                    if (allDbShowInfos.TryGetValue(showId, out var showInfo))
                    {
                        // Null when the show has no watched record. CreateForAShowAsync treats
                        // that case as never started.
                        var topWatchedInfo = watchedShowInfos.FirstOrDefault(sI => sI.ShowId == showId);
                        // The season filter removes every season whose Id matches a hidden entry's
                        // TraktId. The show itself counts as hidden when its own id appears there.
                        // Each show is awaited in turn, not in parallel.
                        var showOutput = (await CreateForAShowAsync(showId,
                                                     showInfo,
                                                     topWatchedInfo,
                                                     allShowSeasons.Where(s => hiddenShowsAndSeasons.All(i => i.TraktId != s.Id)),
                                                     allShowPosterImage,
                                                     isHidden: hiddenShowsAndSeasons.Any(i => i.TraktId == showId),
                                                     _dateFormattingFunc,
                                                     _episodeNumberFormattingFunc,
                                                     _usesSpecialsEpisodesInEpisodeLeftCount,
                                                     isRecommended: showInfo.IsRecommended,
                                                     allEpisodeLeftByShow).ConfigureAwait(false));
                        output.Add(showOutput);
                    }
                }

                using (await _DbQueryLock.LockAsync())
                {
                    // Deleting and inserting inside one transaction means a failure rolls back to
                    // the previous rows instead of leaving the table empty. InsertAll is told not
                    // to open its own transaction because it already runs inside this one.
                    await StandardQueryBase.DbConnectionAsync.RunInTransactionAsync(conn =>
                    {
                        conn.DeleteAll<InfoOnHome>();
                        conn.InsertAll(output, runInTransaction: false);

                    }).ConfigureAwait(false);
                }
                return output;
            }
        }

        /// <summary>
        /// Fills an InfoOnHome for one show from its details, its watched record and its next
        /// unseen episode. The label text in NextEpisode depends on whether anything was watched,
        /// whether the next episode is known and aired, and whether it is a special.
        /// </summary>
        internal static async Task<InfoOnHome> CreateForAShowAsync(string showId,
                                                                   ShowInfoLight showInfo,
                                                                   WatchedShowInfo topWatchedInfo,
                                                                   IEnumerable<ShowSeason> allShowSeasons,
                                                                   List<GetShowImagesFromFanArtQuery.ShowImageLight> allShowPosterImage,
                                                                   bool isHidden,
                                                                   Func<DateTime, string> dateFormattingFunc,
                                                                   Func<NextEpisodeToSee, string> episodeNumberFormattingFunc,
                                                                   bool usesSpecialsEpisodesInEpisodeLeftCount,
                                                                   bool isRecommended,
                                                                   List<GetShowSeasonsQuery.EpisodeLeftByShow> allEpisodeLeftByShow)
        {
            // Any status other than these two counts as ended, including a null status. For
            // example, "Ended" or "Canceled" gives true, and "Returning Series" in any case gives
            // false.
            var output = new InfoOnHome(showId)
            {
                IsShowEnded = !"returning series".Equals(showInfo.Status, StringComparison.InvariantCultureIgnoreCase)
                              && !"In production".Equals(showInfo.Status, StringComparison.InvariantCultureIgnoreCase),
                IsHidden = isHidden,
                Channel = showInfo.Network,
                IsRecommended = isRecommended,
                UserRating = showInfo.UserRating,

            };
            // Any exception from here on keeps the fields already set and replaces the label with
            // the no-info text.
            try
            {
                output.Title = showInfo.Title;
                output.TvDbId = showInfo.TvdbId;
                output.TmdbId = showInfo.TmdbId;
                if (!string.IsNullOrEmpty(showInfo.TvdbId))
                {
                    // Matched on TvdbId because ExecuteAsync queried posters by TvdbId. ImageUrl
                    // stays null when no poster matches or the show has no TvdbId.
                    var festivePoster = allShowPosterImage.FirstOrDefault(si => si.ShowId == showInfo.TvdbId);

                    output.ImageUrl = festivePoster?.Url;
                }




                // The season numbers of this show decide which episodes the next-unseen lookup may
                // return.
                var seasons = usesSpecialsEpisodesInEpisodeLeftCount
                                ? allShowSeasons.Where(s => s.ShowId == showId).ToList()
                                : allShowSeasons.Where(s => s.ShowId == showId && s.Number > 0).ToList(); //no need to get the specials seasons if we don't use them

                var nextToSee = await GetWatchedShowEpisodesQuery.GetNextUnseenEpisodeFromCacheAsync(showId, usesSpecialsEpisodesInEpisodeLeftCount, seasons.Select(ss => ss.Number).ToList()).ConfigureAwait(false);

                if (nextToSee != null)
                {
                    // Three cases. A known air date is used with a formatted number. A special
                    // with no air date gets the last watched time plus a number. A regular episode
                    // with no air date gets only the last watched time.
                    if (nextToSee.NextEpisodeAirDate.HasValue)
                    {
                        output.NextEpisodeAirDate = nextToSee.NextEpisodeAirDate.Value;
                        output.NextEpisodeNumber = episodeNumberFormattingFunc(nextToSee);

                    }
                    else if (nextToSee.Season <= 0)
                    {
                        output.NextEpisodeAirDate = nextToSee.LastWatchedEpisodeDateTime;
                        output.NextEpisodeNumber = episodeNumberFormattingFunc(nextToSee);
                    }
                    else
                    {
                        output.NextEpisodeAirDate = nextToSee.LastWatchedEpisodeDateTime;
                    }
                    // May be overwritten later by SetNoEpisodeLeftLabel with an inverted upcoming
                    // air time.
                    output.LastActionTime = nextToSee.LastWatchedEpisodeDateTime;
                    output.IsNextEpisodeUnknown = nextToSee.IsNextEpisodeUnknown;
                }
                else
                {
                    output.IsNextEpisodeUnknown = true;
                }

                // A show marked ended is reopened when a next episode is known but has not aired
                // yet, because a future episode means the show continues.
                if (output.IsShowEnded)
                {
                    if (nextToSee != null)
                    {
                        if (!nextToSee.IsNextEpisodeUnknown)
                        {
                            if (!nextToSee.IsAired)
                            {
                                output.IsShowEnded = false;
                            }
                        }
                    }
                }


                // The episode-left row is found by the entry's Id and defaults to 0 when missing.
                // A show with no watched record gets AlreadySeenEpisode 0.
                output.EpisodeLeft = allEpisodeLeftByShow.FirstOrDefault(it => it.ShowId == output.Id)?.EpisodeLeft ?? 0;
                output.AlreadySeenEpisode = topWatchedInfo?.NumberOfWatchedEpisodes ?? 0;

                // Never watched: with episodes left, the label counts them and names a number
                // formatted from a NextEpisodeToSee built with 1, 1, 1. Otherwise it falls back to
                // the upcoming or ended label.
                if (topWatchedInfo == null)
                {
                    if (output.EpisodeLeft > 0)
                    {
                        // The plural format is chosen for more than one episode. For example, 5
                        // left uses the plural text with the formatted number and 5.
                        output.NextEpisode = string.Format(output.EpisodeLeft > 1
                                                               ? Resource.InfoOnHome_Code_EpisodeLeftPlural
                                                               : Resource.InfoOnHome_Code_EpisodeLeftSingle,
                                                           episodeNumberFormattingFunc(new NextEpisodeToSee(1, 1, 1)),
                                                           output.EpisodeLeft);
                    }
                    else
                    {
                        SetNoEpisodeLeftLabel(output, nextToSee, showInfo, dateFormattingFunc, episodeNumberFormattingFunc);
                    }
                }
                else
                {
                    // && binds tighter than ||, so an unaired episode goes to the upcoming label
                    // only for regular seasons. An unaired special still gets an episode-left
                    // label below.
                    if (nextToSee == null || nextToSee.IsNextEpisodeUnknown || !nextToSee.IsAired && nextToSee.Season > 0)
                    {
                        SetNoEpisodeLeftLabel(output, nextToSee, showInfo, dateFormattingFunc, episodeNumberFormattingFunc);
                    }
                    else
                    {
                        if (nextToSee.Season > 0)
                        {
                            // Aired regular episode: the label names it and the remaining count,
                            // singular when 1 or fewer are left.
                            output.NextEpisode = string.Format(output.EpisodeLeft > 1
                                                                   ? Resource.InfoOnHome_Code_EpisodeLeftPlural
                                                                   : Resource.InfoOnHome_Code_EpisodeLeftSingle,
                                                               episodeNumberFormattingFunc(nextToSee),
                                                               output.EpisodeLeft);
                        }
                        else
                        {
                            // Specials use their own formats. The second argument is the episode
                            // number padded to two digits, so episode 5 becomes "05".
                            output.NextEpisode = string.Format(output.EpisodeLeft > 1
                                                                   ? Resource.InfoOnHome_Code_EpisodeLeftSpecialPlural
                                                                   : Resource.InfoOnHome_Code_EpisodeLeftSpecialSingle,
                                                               string.Empty,
                                                               nextToSee.Number.ToString("00", CultureInfo.InvariantCulture),
                                                               output.EpisodeLeft);
                        }

                        // Set on this path even when NextEpisodeNumber was already set from the
                        // air-date branch above.
                        output.NextEpisodeNumber = episodeNumberFormattingFunc(nextToSee);
                    }

                }
            }
            catch (Exception)
            {
                output.NextEpisode = Resource.InfoOnHome_Code_NoInfoFound;
            }

            return output;
        }

        /// <summary>
        /// Writes the label used when no aired episode is waiting. With a known air date, the label
        /// shows the date and how many days away it is; otherwise it shows ended or no-episode-left
        /// text, depending on IsShowEnded.
        /// </summary>
        private static void SetNoEpisodeLeftLabel(InfoOnHome output,
                                                  NextEpisodeToSee nextEpToSee,
                                                  ShowInfoLight showInfo,
                                                  Func<DateTime, string> dateFormattingFunc,
                                                  Func<NextEpisodeToSee, string> episodeNumberFormattingFunc)
        {
            if (nextEpToSee != null && nextEpToSee.NextEpisodeAirDate != null)
            {
                // The air date is converted with the show's air time zone. A null showInfo passes
                // a null zone.
                var localDateTime = ServiceLocator.Resolve<IDateConverterService>().ComputeLocalDateTime(nextEpToSee.NextEpisodeAirDate.Value, showInfo?.Airtimezone);

                try
                {
                    // Inverts the time so sooner air dates give larger values. For example, an
                    // episode airing tomorrow gets a later LastActionTime than one airing next
                    // month, so a descending sort puts it first. On failure the previous value is
                    // kept.
                    output.LastActionTime = new DateTime(DateTime.MaxValue.Ticks - localDateTime.Ticks);
                }
                catch
                {
                    //Nop
                }



                // Counts calendar days between the two dates, ignoring the time of day. Tomorrow
                // gives 1 and the single text; three days ahead gives 3 and the plural text. Today
                // or past dates give 0 or less and the today text.
                var days = (int)(localDateTime.Date - DateTime.Now.Date).TotalDays;
                if (days >= 1)
                {
                    output.NextEpisode = string.Format(days > 1 ? Resource.InfoOnHome_Code_NextEpisodePlural : Resource.InfoOnHome_Code_NextEpisodeSingle,
                                                       episodeNumberFormattingFunc(nextEpToSee),
                                                       dateFormattingFunc(localDateTime),
                                                       days);
                }
                else
                {
                    output.NextEpisode = string.Format(Resource.InfoOnHome_Code_NextEpisodeFormatToday, episodeNumberFormattingFunc(nextEpToSee), dateFormattingFunc(localDateTime));
                }
            }
            else
            {
                // Reached when there is no next episode or it has no air date.
                output.NextEpisode = output.IsShowEnded ? Resource.InfoOnHome_EndedShow : Resource.InfoOnHome_Code_NoEpisodeLeft;
            }
        }

        /// <summary>
        /// Returns at most one image per show, trying sources in order: Origin 2, then Origin 1,
        /// then the data language or '00', then English or '00', then any language. Each step adds
        /// only shows not yet covered and stops early once the count equals the number of requested
        /// ids. A given input list is extended in place.
        /// </summary>
        internal static async Task<List<GetShowImagesFromFanArtQuery.ShowImageLight>> GetTopLikesImagesOfTypeAsync(AvailableLanguages dataLanguage,
                                                                                      List<string> showToGather,
                                                                                      ShowImageType type,
                                                                                      List<GetShowImagesFromFanArtQuery.ShowImageLight> input = null)
        {
            using (var p = new PerfMonitor(nameof(GetTopLikesImagesOfTypeAsync)))
            {
                // Empty ids are removed so the placeholder list and the argument array stay the
                // same length.
                showToGather = showToGather.Where(s => !string.IsNullOrEmpty(s)).ToList();
                // One placeholder per id. For example, three ids give "?,?,?", bound in order from
                // showIdsArgs.
                var showIdsPlaceholders = string.Join(",", showToGather.Select(s => "?"));
                var showIdsArgs = showToGather.Cast<object>().ToArray();

                //select only top fanarts
                var sql = "Select * From (select * from ShowImage Where Origin=2 AND Type=" + (int)type
                            + " AND ShowId IN (" + showIdsPlaceholders + ")  ORDER BY Likes DESC) GROUP BY ShowId";

                var output = input;
                var firstImages = await DbConnectionAsync.QueryAsync<GetShowImagesFromFanArtQuery.ShowImageLight>(sql, showIdsArgs).ConfigureAwait(false);

                // Without an input list, the query result becomes the output; with one, only
                // images for shows not already present are added.
                if (input == null)
                {
                    output = firstImages;
                }
                else
                {
                    foreach (var item in firstImages)
                    {
                        if (!output.Any(im => im.ShowId == item.ShowId))
                        {
                            output.Add(item);
                        }
                    }
                }


                // Count equality is the only completion test. It compares entries in the list
                // against the number of requested ids.
                if (output != null && output.Count == showToGather.Count)
                {
                    return output; //rare case where we'll have good luck
                }

                sql = "Select * From (select * from ShowImage Where Origin=1 AND Type=" + (int)type
                            + " AND ShowId IN (" + showIdsPlaceholders + ")  ORDER BY Likes DESC) GROUP BY ShowId";

                var outputFan = await DbConnectionAsync.QueryAsync<GetShowImagesFromFanArtQuery.ShowImageLight>(sql, showIdsArgs).ConfigureAwait(false);

                // Without an input list, output is set to this second query's result.
                if (input == null)
                {
                    output = outputFan;
                }
                else
                {
                    foreach (var item in outputFan)
                    {
                        if (!output.Any(im => im.ShowId == item.ShowId))
                        {
                            output.Add(item);
                        }
                    }
                }

                if (output != null && output.Count == showToGather.Count)
                {
                    return output; //rare case where we'll have good luck
                }

                //First try only restricted on the poster type
                p.TraceSinceLast("first one");
                // The language code is bound to the first placeholder, so it is prepended before
                // the show id arguments.
                var dataLang = LanguageHelper.GetAppCurrentLanguageIsoCode(dataLanguage);
                sql = $"Select * From (select * from ShowImage Where (Lang=? OR Lang='00') AND Type={(int)type} "
                           + " AND ShowId IN (" + showIdsPlaceholders + ")  Order by Likes Desc) GROUP BY ShowId";
                var langImages = await DbConnectionAsync.QueryAsync<GetShowImagesFromFanArtQuery.ShowImageLight>(sql, new object[] { dataLang }.Concat(showIdsArgs).ToArray()).ConfigureAwait(false);
                foreach (var item in langImages)
                {
                    if (!output.Any(im => im.ShowId == item.ShowId))
                    {
                        output.Add(item);
                    }
                }

                if (output != null && output.Count == showToGather.Count)
                {
                    return output; //Hope this one is usually the one
                }

                //Second try only restricted on the poster type in english
                p.TraceSinceLast("second one");
                // Uses only the id arguments because 'en' is written into the SQL.
                sql = $"Select * From (select * from ShowImage Where (Lang='en' OR Lang='00') AND Type={(int)type} "
                            + " AND ShowId IN (" + showIdsPlaceholders + ")  Order by Likes Desc) GROUP BY ShowId";
                var englishImages = await DbConnectionAsync.QueryAsync<GetShowImagesFromFanArtQuery.ShowImageLight>(sql, showIdsArgs).ConfigureAwait(false);
                foreach (var item in englishImages)
                {
                    if (!output.Any(im => im.ShowId == item.ShowId))
                    {
                        output.Add(item);
                    }
                }

                if (output != null && output.Count == showToGather.Count)
                {
                    return output; //Hope this one is usually the one
                }


                //Third try without specifing the lang
                p.TraceSinceLast("third one");
                // This query has no ShowId filter, so it returns one image for each show that has
                // this type in the table. Any of those missing from output are added.
                sql = $"Select * From (select * from ShowImage Where Type={(int)type} Order by Likes Desc) GROUP BY ShowId";
                var anyLangImages = await DbConnectionAsync.QueryAsync<GetShowImagesFromFanArtQuery.ShowImageLight>(sql).ConfigureAwait(false);
                foreach (var item in anyLangImages)
                {
                    if (!output.Any(im => im.ShowId == item.ShowId))
                    {
                        output.Add(item);
                    }
                }

                // May still lack images for some requested shows. Callers then get a null Url
                // through FirstOrDefault.
                return output; //Ok if nothing found
            }
        }

        /// <summary>
        /// Loads light details for every cached show, keyed by Id, under the query lock. The LEFT
        /// JOINs can return several rows per show, so rows are deduplicated with
        /// ShowInfoLightEqualityComparer before ToDictionary, which throws on duplicate keys.
        /// </summary>
        static async Task<Dictionary<string, ShowInfoLight>> GetAllShowInfosLightFromCacheAsync(AvailableLanguages targetLanguage)
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                var ignoreTranslations = ComputeIgnoreTranslations(targetLanguage);

                if (ignoreTranslations)
                {
                    // English needs no translation join. IsRecommended is true when a
                    // PersonalRecommendation row has the same Id, and UserRating is null when no
                    // Rating row matches.
                    return (await DbConnectionAsync.QueryAsync<ShowInfoLight>(@"SELECT s.Id, s.Status,s.Title,s.TmdbId, s.TvdbId, s.Network, pr.Id IS NOT NULL AS IsRecommended, r.Value as UserRating
                             FROM ShowInfo s
                                 LEFT JOIN PersonalRecommendation pr on pr.Id=s.Id
                                 LEFT OUTER JOIN Rating r ON r.TargetId = s.Id
                                 ").ConfigureAwait(false))
                                ?.Distinct(ShowInfoLightEqualityComparer.Instance)
                                .ToDictionary(s => s.Id, s => s);
                }
                else
                {
                    var targetLang = LanguageHelper.GetAppCurrentLanguageIsoCode(targetLanguage);
                    // Translations are joined for the current language or for rows with no
                    // language. The target language code is bound to the single placeholder.
                    return (await DbConnectionAsync.QueryAsync<ShowInfoLighTranslated>(@"SELECT s.Id, s.Status,s.Title,s.TmdbId, s.TvdbId, t.Title as TitleTranslated, s.Network, pr.Id IS NOT NULL AS IsRecommended, r.Value as UserRating
                             FROM ShowInfo s
                                 LEFT OUTER JOIN TranslationForShow t ON s.Id=t.ShowId AND (t.Language IS NULL OR t.Language=?)
                                 LEFT JOIN PersonalRecommendation pr on pr.Id=s.Id
                                 LEFT OUTER JOIN Rating r ON r.TargetId = s.Id
                                ", targetLang).ConfigureAwait(false))
                                .Select(ep =>
                                        {
                                            // An empty or missing translation keeps the original
                                            // title.
                                            if (!string.IsNullOrEmpty(ep.TitleTranslated))
                                            {
                                                ep.Title = ep.TitleTranslated;
                                            }

                                            return ep;
                                        })
                                .Distinct<ShowInfoLight>(ShowInfoLightEqualityComparer.Instance)
                                .ToDictionary(s => s.Id, s => s);
                }


            }
        }

        /// <summary>
        /// Only English skips the translation join; every other language loads translated titles.
        /// </summary>
        static bool ComputeIgnoreTranslations(AvailableLanguages targetLanguage)
        {
            return targetLanguage==AvailableLanguages.English;
        }
    }

}
