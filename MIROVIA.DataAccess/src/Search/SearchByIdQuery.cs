/*
 * Looks up a show or movie by one id and a chosen id system. The constructor turns the IdType into
 * query parameters for the "search" endpoint; the remote step keeps only results whose type
 * matches the requested media kind and converts them. The local step searches only the ShowInfo
 * table, by the column that matches the IdType, and returns a one-item list or null; the save step
 * stores nothing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;


namespace MIROVIA.DataAccess.Search
{
    /// <summary>
    /// Searchs items with their id
    /// provided by tvdb or any managed id system
    /// </summary>
    /// <seealso cref="RemoteQuery" />
    public class SearchByIdQuery : StandardQueryBase<List<MediaSearchResult>>
    {
        private readonly string _id;
        private readonly IdType _idType;
        private readonly MediaItemType _mediaItemType;

        protected override string UriSuffix
        {
            get
            {
                return "search";
            }
        }

        public SearchByIdQuery(string id, IdType idType, MediaItemType mediaItemType)
        {
            this._id = id;
            this._idType = idType;
            _mediaItemType = mediaItemType;
            this.DisableWriteToPersistentCache = true;
            this.DisableEtagManagement = true;
            this.NeedAConnectedUser = false;

            // Trakt has no case here, so it falls to the default and sends id_type=tvrage, the
            // same as Rage.
            switch (idType)
            {
                case IdType.TvDb:
                    GetParameters.Add("id_type", "tvdb");
                    break;
                // Only TmDb adds a type parameter: Show sends type=show and every other
                // MediaItemType sends type=movie.
                case IdType.TmDb:
                    GetParameters.Add("id_type", "tmdb");
                    if (mediaItemType == MediaItemType.Show)
                    {
                        GetParameters.Add("type", "show");
                    }
                    else
                    {
                        GetParameters.Add("type", "movie");
                    }

                    break;
                case IdType.Rage:
                default:
                    GetParameters.Add("id_type", "tvrage");
                    break;
            }

            GetParameters.Add("id", id);
        }

        protected override async Task<List<MediaSearchResult>> ExecuteRemoteAsync(CancellationToken token)
        {
            // A null response becomes an empty list, so the filters below return an empty list
            // instead of throwing.
            List<PerformMediaItemSearchResponseItemDto> response = (await ExecuteGetAsync<List<PerformMediaItemSearchResponseItemDto>>(token).ConfigureAwait(false)) ?? new List<PerformMediaItemSearchResponseItemDto>();
            // Items are matched by their type string: with Show requested, a result whose type is
            // "movie" is dropped; otherwise only "movie" items are kept.
            if (_mediaItemType == MediaItemType.Show)
            {
                const string targetType = "show";
                return response.Where(sR => sR.type == targetType).Select(sR => sR.ToShowSearchResult()).ToList();
            }
           
                const string targetTyp = "movie";
                return response.Where(sR => sR.type == targetTyp).Select(sR => sR.ToMovieSearchResult()).ToList();
            
        }

        protected override async Task<List<MediaSearchResult>> ExecuteLocalAsync()
        {
            ShowInfo response;

            // Rage and any unlisted value return null without touching the database; each of the
            // other three ids queries one ShowInfo column.
            switch (_idType)
            {
                case IdType.Rage:
                    return null;

                case IdType.TvDb:
                    response = await DbConnectionAsync.Table<ShowInfo>().Where(s => s.TvdbId == _id).FirstOrDefaultAsync();
                    break;

                case IdType.Trakt:
                    response = await DbConnectionAsync.Table<ShowInfo>().Where(s => s.Id == _id).FirstOrDefaultAsync();
                    break;

                case IdType.TmDb:
                    response = await DbConnectionAsync.Table<ShowInfo>().Where(s => s.TmdbId == _id).FirstOrDefaultAsync();
                    break;

                default:
                    return null;
            }

            // FirstOrDefaultAsync yields null when no row matches, and that null is returned as is
            // rather than an empty list.
            if (response == null)
            {
                return null;
            }

            var singleResponse = new List<MediaSearchResult>();

            // Only these fields are copied from the stored ShowInfo, and at most one result is
            // returned: the first match.
            singleResponse.Add(new MediaSearchResult()
            {
                Id = response.Id,
                Overview = response.Overview,
                SlugId = response.SlugId,
                TvdbId = response.TvdbId,
                TmdbId = response.TmdbId,
                Status = response.Status,
                Title = response.Title,
                Year = response.Year,
            });

            return singleResponse;
        }

        protected override Task SaveLocalAsync(List<MediaSearchResult> serverResult)
        {
            return RemoteQueryBase.TaskFromResulTrueCache;
        }

        /// <summary>
        /// Rage is the first member, so it has the value 0 and is the default of an unset IdType.
        /// </summary>
        public enum IdType
        {
            Rage, TvDb, Trakt, TmDb,
        }
    }
}
