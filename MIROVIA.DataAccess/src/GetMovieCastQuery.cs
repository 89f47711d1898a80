using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using MIROVIA.Domain;
using MIROVIA.DataAccess.Infra;

namespace MIROVIA.DataAccess
{
	public class GetMovieCastQuery : StandardQueryBase<List<ShowPeople>>
	{
		private readonly string _mediaItemId;
		private readonly string _tmdbId;
		private readonly bool _doNotGetImages;

		protected override string UriSuffix
		{
			get
			{
				return "movies/" + _mediaItemId + "/people/";
			}
		}

		public GetMovieCastQuery(string movieId, bool doNotGetImages = true)
			: this(movieId, null, doNotGetImages)
		{
		}

		public GetMovieCastQuery(string movieId, string tmdbId, bool doNotGetImages = true)
		{
			NeedAConnectedUser = false;

			// If no tmdbId provided, we cannot use TMDB api
			this._doNotGetImages = doNotGetImages || tmdbId == null;

			GetParameters.Add("extended", "full");
			GetParameters.Add("_doNotGetImages", _doNotGetImages.ToString ());

			this._mediaItemId = movieId;
			this._tmdbId = tmdbId;
		}

		protected override async Task<List<ShowPeople>> ExecuteRemoteAsync(CancellationToken cancellationToken)
		{
			List<ShowPeople> castList;

			if (!this._doNotGetImages)
			{
				var task = new GetMovieCastImagesFromTmdbQuery(_tmdbId).ExecuteAsync(cancellationToken);

				GetShowCastResponseDto responseDto = null;
				try
				{
					// Get cast from mirovia
					responseDto = await ExecuteGetAsync<GetShowCastResponseDto>(cancellationToken).ConfigureAwait(false);

				}
				catch (Exception) { }

				CastPeopleImageFromTmdbDto[] images = null;

				try
				{
					// Awaited only after the backend call, so the image lookup runs alongside it;
					// a failure here leaves images null and the cast is returned without pictures.
					images = await task.ConfigureAwait(false);
				}
				catch(Exception) { }

				// Set EtagManager NotModified state to False in case of error occurs persists.
				// The getting of images are and must be transparent.
				this.IsNotModified = false;

				List<ShowPeople> persons;

				// When the backend call failed, the cache is tried before a second backend call
				// that has ETag handling disabled, so a not-modified answer cannot leave the list
				// empty.
				if (responseDto == null)
				{
					// Try by cache
					persons = await this.ExecuteLocalAsync().ConfigureAwait(false);
					if (persons == null || !persons.Any())
					{
						this.DisableEtagManagement = true;
						responseDto = await ExecuteGetAsync<GetShowCastResponseDto>(cancellationToken).ConfigureAwait(false);

						persons = responseDto?.ToShowPeopleList(_mediaItemId);
					}
				}
				else persons = responseDto?.ToShowPeopleList(_mediaItemId); // Good news, origin sent data, we have to continue.

				if (persons == null) persons = new List<ShowPeople>();
				var relatedItemIds = new List<int>();

				SetTmdbImageUrls(images, persons, relatedItemIds);

				// Add some persons coming from TMDB that would be absent from list of persons coming from MIROVIA. (especially for deleted actors in 8.1).
				if (images != null)
				{
					foreach (var image in images.Where(c => c.Id != null))
					{
						// Only people whose id was not matched in SetTmdbImageUrls and who have a
						// picture are added, with a fresh id; for example, image ids 5 and 9 with
						// 5 already matched add only 9.
						if (image.Id.HasValue && !relatedItemIds.Contains(image.Id.Value) && !string.IsNullOrEmpty(image.ProfilePath))
						{
							// add to ShowPeople list with needed character
							persons.Add(new ShowPeople
							{
								Id = Guid.NewGuid().ToString("N"),
								CharacterName = image.character,
								RealName = image.name,
								ImageProfile = $"http://image.tmdb.org/t/p/h632{image.ProfilePath}",
								ShowId = _mediaItemId,
								TmdbId = image.Id.Value.ToString(),
								Type = ShowPeopleType.Cast
							});
						}
					}
				}

				castList = persons;
			}
			else
			{
				// Get cast from MIROVIA
				var response = await ExecuteGetAsync<GetShowCastResponseDto>(cancellationToken).ConfigureAwait(false);
				castList = response?.ToShowPeopleList(_mediaItemId);
			}
			return castList;
		}

		private static void SetTmdbImageUrls(CastPeopleImageFromTmdbDto[] images, List<ShowPeople> persons, List<int> relatedItemIds)
		{
			if (images == null) return;

			foreach (var person in persons)
			{
				// Matches on the id's text form, so a person whose TmdbId is null or differently
				// formatted gets no picture and stays out of relatedItemIds.
				var image = images.Where(c => c.Id != null).FirstOrDefault(ii => ii.Id != null && ii.Id.ToString() == person.TmdbId);

				if (image != null)
				{
					if (image.Id.HasValue)
					{
						// Add Tmdb related item Ids to avoid duplicate with items coming from MIROVIA.
						// See Tmdb person having no image in MIROVIA db
						relatedItemIds.Add(image.Id.Value);
					}
					if (!string.IsNullOrEmpty(image.ProfilePath))
					{
						person.ImageProfile = $"http://image.tmdb.org/t/p/h632{image.ProfilePath}";
					}
				}
			}
		}


		protected override async Task<List<ShowPeople>> ExecuteLocalAsync()
		{
			// Returns null whenever images are wanted, so this query's cache is never used in that
			// mode and the remote path always runs.
			if (!this._doNotGetImages)
				return null;

			var peoples = await DbConnectionAsync.Table<ShowPeople>().Where(p => p.ShowId == _mediaItemId).ToListAsync().ConfigureAwait(false);

			return peoples.Any() ? peoples : null;
		}

		protected override async Task SaveLocalAsync(List<ShowPeople> toSave)
		{

			await DbConnectionAsync.RunInTransactionAsync(conn =>
			{
				// Deletes and inserts in one transaction, so a failed insert keeps the previous
				// cast for this movie.
				conn.Table<ShowPeople>().Delete(p => p.ShowId == _mediaItemId);
				// Duplicates by id are dropped before inserting, keeping the first occurrence in
				// list order.
				conn.InsertAll(toSave.Distinct(ModelBaseWithIdEqualityComparer.Instance), false); // This trick keep origin index generated by object pushed.

			}).ConfigureAwait(false);

			// Episode cast queries read the same table, so their memory cache must be cleared
			// after it changes.
			StandardQueryBase.ClearMemoryCacheForQueryType<GetEpisodeCastQuery>();
		}

		public static async Task<ShowPeople> GetPeopleFromCacheAsync(string peopleId)
		{
			using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
			{
				// Matches ids by suffix, so a short peopleId can match a different person; the
				// first row found is returned.
				var people = await DbConnectionAsync.Table<ShowPeople>().Where(p => p.Id.EndsWith(peopleId)).FirstOrDefaultAsync().ConfigureAwait(false);

				return people;
			}
		}
	}
}
