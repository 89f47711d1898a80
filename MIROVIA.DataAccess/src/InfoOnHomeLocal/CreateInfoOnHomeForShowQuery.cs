/*
 * Builds and stores the home-screen summary for one show using local data only. ExecuteAsync
 * collects the show's details, watched episodes, hidden shows and seasons, user rating, a banner,
 * seasons, episodes-left counts and recommendations, then passes them to
 * CreateInfoOnHomesQuery.CreateForAShowAsync. The result is written with InsertOrReplaceAsync and
 * returned, and each direct database step here holds _DbQueryLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Models;
using MIROVIA.DataAccess.Ratings;
using MIROVIA.DataAccess.Season;
using MIROVIA.Domain;
using static MIROVIA.DataAccess.Season.GetShowSeasonsQuery;

namespace MIROVIA.DataAccess.InfoOnHomeLocal
{
	public class CreateInfoOnHomeForShowQuery : StandardQueryBase
	{
		private readonly AvailableLanguages _dataLanguage;
		private readonly Func<DateTime, string> _dateFormattingFunc;
		private readonly Func<NextEpisodeToSee, string> _episodeNumberFormattingFunc;
		/// <summary>
		/// Passed to the watched-episode lookup, the episodes-left lookup and the builder, so all
		/// three count the same way.
		/// </summary>
		private readonly bool _usesSpecialsEpisodesInEpisodeLeftCount;

		public CreateInfoOnHomeForShowQuery(AvailableLanguages dataLanguage, Func<DateTime, string> dateFormattingFunc, Func<NextEpisodeToSee, string> episodeNumberFormattingFunc, bool usesSpecialsEpisodesInEpisodeLeftCount)
		{
			_dataLanguage = dataLanguage;
			_dateFormattingFunc = dateFormattingFunc;
			_episodeNumberFormattingFunc = episodeNumberFormattingFunc;
			_usesSpecialsEpisodesInEpisodeLeftCount = usesSpecialsEpisodesInEpisodeLeftCount;
		}

		public async Task<InfoOnHome> ExecuteAsync(string showId)
		{
			var showInSummary = await new GetShowInfoQuery(showId, _dataLanguage, false).ExecuteAsync().ConfigureAwait(false);

			var watchedShowsAndEps = await GetWatchedShowEpisodesQuery.GetWatchedShowInfoForShowFromCacheAsync(showId, _usesSpecialsEpisodesInEpisodeLeftCount).ConfigureAwait(false);

			var getHiddenShowsAnsSeasons = await GetHiddenItemsQuery.GetHiddenShowsAnsSeasonsIdsFromCacheAsync().ConfigureAwait(false);

			var userRating = await new GetRatingLocalQuery(showId).ExecuteAsync();

			// The banner is looked up by TvdbId, because ShowImage rows are queried with that
			// value as showId.
			var banners = await GetTopLikesImagesOfTypeForShowAsync(showInSummary.TvdbId, ShowImageType.TvBanner).ConfigureAwait(false);

			// Fallback when no banner row matched the TvdbId. It uses the show's own Id instead,
			// and the lock is taken here rather than inside that call.
			if (!banners.Any())
			{
				using (await _DbQueryLock.LockAsync())
				{
					banners = await CreateInfoOnHomesQuery.GetTopLikesImagesOfTypeAsync(_dataLanguage, new List<string> { showInSummary.Id }, ShowImageType.TvBanner).ConfigureAwait(false);
				}
			}

			var showSeasons = await GetAllShowsSeasonsFromCacheForShowAsync(showId).ConfigureAwait(false);
			var episodeLeftByShow = await GetAllEpisodeLeftByShow(_usesSpecialsEpisodesInEpisodeLeftCount, showId).ConfigureAwait(false);
			var recommendations = await new GetPersonalRecommendationsQuery { DisableRemoteReading = true, ResultWillBeIgnored = false }.ExecuteAsync().ConfigureAwait(false);

			var showInfo = new ShowInfoLight
			{
				Id = showId,
				TvdbId = showInSummary.TvdbId,
				Status = showInSummary.Status,
				Title = showInSummary.Title,
				UserRating = userRating?.Value,
				Network = showInSummary.Network,
				Airtimezone = showInSummary.Airtimezone,
				TmdbId = showInSummary.TmdbId,
			};

			// A season is kept only if no hidden item has its Id as TraktId. The show counts as
			// hidden or recommended when its id appears in those lists. FirstOrDefault yields null
			// when nothing is watched.
			var value = await CreateInfoOnHomesQuery.CreateForAShowAsync(
				showId,
				showInfo,
				watchedShowsAndEps.FirstOrDefault(),
				showSeasons.Where(s => getHiddenShowsAnsSeasons.All(i => i.TraktId != s.Id)),
				banners,
				getHiddenShowsAnsSeasons.Any(i => i.TraktId == showId),
				_dateFormattingFunc,
				_episodeNumberFormattingFunc,
				_usesSpecialsEpisodesInEpisodeLeftCount,
				recommendations.Any(r => r.Id == showId),
				episodeLeftByShow
				).ConfigureAwait(false);

			// The write happens after building, so a failure during building stores nothing.
			// Insert-or-replace overwrites any stored row with the same key instead of adding a
			// second one.
			using (await _DbQueryLock.LockAsync())
			{
				await DbConnectionAsync.InsertOrReplaceAsync(value).ConfigureAwait(false);
			}

			return value;
		}

		private static async Task<List<GetShowImagesFromFanArtQuery.ShowImageLight>> GetTopLikesImagesOfTypeForShowAsync(string tvDbId, ShowImageType type)
		{
			using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
			{
				// The limit means at most one image comes back, the one with the most Likes. The
				// type is inlined as its integer value, and showId is bound as a parameter.
				string selectQuery = "Select * From ShowImage Where Type=" + ((int)type).ToString() + " AND showId=?  Order by Likes Desc limit 1 ";
				return await DbConnectionAsync.QueryAsync<GetShowImagesFromFanArtQuery.ShowImageLight>(selectQuery, tvDbId).ConfigureAwait(false);
			}
		}
	}
}
