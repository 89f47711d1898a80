/*
 * Builds the cast and guest-star list for one episode. The remote path fetches people from the
 * show's episode endpoint and fills missing profile images from rows already stored in the local
 * database. Only when some guest still lacks an image does it ask TMDB for the episode's cast
 * images, storing each person it fills. The local path reads stored people by show id. Database
 * reads and writes go through the shared query lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.Domain;
using MIROVIA.DataAccess.Infra;
using MIROVIA.AsyncHelpers;

// ReSharper disable once CheckNamespace
namespace MIROVIA.DataAccess
{
    public class GetEpisodeCastQuery : StandardQueryBase<List<ShowPeople>>
    {
        private readonly string _showId;
        private readonly string _tmdbId;
        private readonly int _season;
        private readonly int _episode;

        /// <summary>
        /// Path segments come from the fields; e.g. show "abc", season 2, episode 5 gives
        /// shows/abc/seasons/2/episodes/5/people/.
        /// </summary>
        protected override string UriSuffix => $"shows/{_showId}/seasons/{_season}/episodes/{_episode}/people/";

        public GetEpisodeCastQuery(string showId, string tmdbId, int season, int episode)
        {
            _showId = showId;
            _tmdbId = tmdbId;
            _season = season;
            _episode = episode;

            // The persistent cache is neither read nor written and etags are ignored, so each run
            // goes remote; the extended parameter asks for guest stars as well.
            DumpAnswer = false;
            DisableEtagManagement = true;
            DisableWriteToPersistentCache = true;
            DisableReadFromPersistentCache = true;
            GetParameters.Add("extended", "guest_stars");
        }

        protected override async Task<List<ShowPeople>?> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var showCastResponseDto = await ExecuteGetAsync<GetShowCastResponseDto>(cancellationToken).ConfigureAwait(false);
            var result = showCastResponseDto.ToShowPeopleList(_showId);

            // A null conversion becomes an empty list so the loops below need no null handling; an
            // empty list then passes the All check and returns at once.
            if (result == null)
            {
                result = new List<ShowPeople>();
            }

            // Awaited for its effect only, before the lookup below reads stored ShowPeople rows;
            // its result is discarded.
            await new GetMediaItemCastQuery(_showId, _tmdbId, Domain.Enums.MediaItemType.Show, false).ExecuteAsync().ConfigureAwait(false);

            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                foreach (var showPeople in result)
                {
                    var tmdbId = showPeople.RealTmdbId;

                    // Takes the first stored row with the same TMDB id and a non-null image, from
                    // any show.
                    var person = await DbConnectionAsync.Table<ShowPeople>().Where(sp => sp.ImageProfile != null && sp.RealTmdbId == tmdbId).FirstOrDefaultAsync();
                    if (person != null)
                    {
                        showPeople.ImageProfile = person.ImageProfile;
                    }
                }
            }

            // Returns early when every guest already has an image; non-guest people without one do
            // not trigger the TMDB request.
            if (result.All(c => c.Type != ShowPeopleType.Guest || !string.IsNullOrEmpty(c.ImageProfile)))
            {
                return result;
            }

            // Any failure in the TMDB step keeps the images filled so far and still returns the
            // list.
            try
            {
                var tmdbCastImages = await new GetEpisodeCastImagesFromTmdbQuery(_tmdbId, _season, _episode).ExecuteAsync(CancellationToken.None).ConfigureAwait(false);

                foreach (var p in result)
                {
                    if (!string.IsNullOrEmpty(p.ImageProfile))
                    {
                        continue;
                    }

                    var tmdbId = p.RealTmdbId;
                    // The nullable Id is compared as text, e.g. Id 1234 matches RealTmdbId "1234".
                    var cast = tmdbCastImages.FirstOrDefault(c => c.Id.HasValue && c.Id.ToString() == tmdbId);

                    if (cast == null)
                    {
                        continue;
                    }

                    p.ImageProfile = $"http://image.tmdb.org/t/p/h632{cast.ProfilePath}";

                    // The lock is taken for each updated person and released at the end of that
                    // iteration.
                    using var __ = await _DbQueryLock.LockAsync().ConfigureAwait(false);
                    await DbConnectionAsync.InsertOrReplaceAsync(p).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                e.WriteLineIfDebuggerAttached();
            }

            return result;
        }

        protected override async Task<List<ShowPeople>?> ExecuteLocalAsync()
        {
            var castInDb = await DbConnectionAsync.Table<ShowPeople>().Where(p => p.ShowId == _showId).ToListAsync().ConfigureAwait(false);

            // No matching rows yields null rather than an empty list.
            return castInDb.Any() ? castInDb : null;
        }

        protected override Task SaveLocalAsync(List<ShowPeople> answer)
        {
            // Any call throws; the constructor already turns off persistent cache writes.
            throw new NotSupportedException();
        }
    }
}
