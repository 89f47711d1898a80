/*
 * Reads a show's or a movie's artwork from fanart.tv and keeps it in the local database. The
 * constructor sets up the request: the id goes in the path, api_key is added as a parameter and no
 * trakt sign-in is sent. It also sets the key the images are stored under. The remote step maps
 * the answer's image arrays to ShowImage rows, the local step reads the stored fanart rows back,
 * and the save step replaces them. The movie query changes only the path and the answer type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    /// <summary>
    /// A show's artwork from fanart.tv, asked for by id; the images are stored under otherId when it is
    /// given (a second try with another id keeps the first id's images together), else under id.
    /// </summary>
    public class GetShowImagesFromFanArtQuery : StandardQueryBase<List<ShowImage>>
    {
        public const string FanArtApiKey = "YOUR_FANART_API_KEY";

        protected readonly string _id;
        protected readonly string _showId;

        protected override string BaseUrl => "https://webservice.fanart.tv/v3/";
        protected override string UriSuffix => "tv/" + _id;

        public GetShowImagesFromFanArtQuery(string id, string otherId, bool forceRefresh)
        {
            _id = id;
            // A null or empty otherId falls back to id. For example, ("123", null) requests tv/123
            // and stores the images under "123", while ("123", "456") requests tv/123 but stores
            // them under "456".
            _showId = string.IsNullOrEmpty(otherId) ? id : otherId;
            GetParameters.Add("api_key", FanArtApiKey);
            NeedAConnectedUser = false;
            DoNotSendTraktAuthentInfo = true;
            // forceRefresh only turns off reading from the cache; the answer is still saved.
            DisableReadFromCache = forceRefresh;
        }

        protected override async Task<List<ShowImage>> ExecuteRemoteAsync(CancellationToken cancellationToken)
            => (await ExecuteGetAsync<FanArtShowImagesDto>(cancellationToken).ConfigureAwait(false))?.ToShowImages(_showId);

        protected override async Task<List<ShowImage>> ExecuteLocalAsync()
        {
            var images = await DbConnectionAsync.Table<ShowImage>().Where(i => i.ShowId == _showId && i.Origin == ShowImageOrigin.FanArt).ToListAsync().ConfigureAwait(false);
            // Only this show's rows with fanart origin are read, so images from other origins
            // don't count. When no rows are stored, the method returns null rather than an empty
            // list.
            return images.Any() ? images : null;
        }

        protected override async Task SaveLocalAsync(List<ShowImage> remote)
        {
            // A null answer leaves the stored images untouched. Otherwise the show's fanart rows
            // are deleted and the new ones inserted in one transaction, so an empty list clears
            // them.
            if (remote == null)
                return;
            await DbConnectionAsync.RunInTransactionAsync(con =>
            {
                con.Table<ShowImage>().Delete(i => i.ShowId == _showId && i.Origin == ShowImageOrigin.FanArt);
                con.InsertAll(remote);
            }).ConfigureAwait(false);
        }

        /// <summary>A row read by the home's SQL over the ShowImage table.</summary>
        public class ShowImageLight
        {
            public string ShowId { get; set; }
            public string Url { get; set; }
        }

        private class FanArtSeasonImageDto : FanArtImageDto
        {
            public string season { get; set; }

            public override ShowImage ToShowImage(ShowImageType type, string showId)
            {
                var image = base.ToShowImage(type, showId);
                // A missing or non-integer season gives season 0, while "3" gives 3.
                image.Season = int.TryParse(season, out var s) ? s : 0;
                return image;
            }
        }

        private class FanArtShowImagesDto
        {
            public FanArtSeasonImageDto[] hdtvlogo { get; set; }
            public FanArtSeasonImageDto[] clearlogo { get; set; }
            public FanArtSeasonImageDto[] hdclearart { get; set; }
            public FanArtSeasonImageDto[] clearart { get; set; }
            public FanArtSeasonImageDto[] showbackground { get; set; }
            public FanArtSeasonImageDto[] tvthumb { get; set; }
            public FanArtSeasonImageDto[] tvbanner { get; set; }
            public FanArtSeasonImageDto[] tvposter { get; set; }
            public FanArtSeasonImageDto[] seasonposter { get; set; }
            public FanArtSeasonImageDto[] seasonbanner { get; set; }
            public FanArtSeasonImageDto[] characterart { get; set; }

            public List<ShowImage> ToShowImages(string showId)
            {
                // The HD logo and HD clear art arrays are preferred. The plain clearlogo and
                // clearart arrays are read only when the HD array is null, not when it is empty.
                var byType = new (FanArtSeasonImageDto[] images, ShowImageType type)[]
                {
                    (hdtvlogo ?? clearlogo, ShowImageType.Logo), (hdclearart ?? clearart, ShowImageType.ClearArt),
                    (showbackground, ShowImageType.ShowBackground), (tvthumb, ShowImageType.TvThumb), (tvbanner, ShowImageType.TvBanner),
                    (tvposter, ShowImageType.TvPoster), (seasonposter, ShowImageType.SeasonPoster), (seasonbanner, ShowImageType.SeasonBanner),
                    (characterart, ShowImageType.Character),
                };
                // Arrays missing from the answer are skipped, and so are images without a url.
                // Each remaining image becomes one ShowImage of its array's type, stored under
                // showId.
                return byType.Where(t => t.images != null)
                    .SelectMany(t => t.images.Where(i => !string.IsNullOrEmpty(i.url)).Select(i => i.ToShowImage(t.type, showId)))
                    .ToList();
            }
        }
    }

    /// <summary>A movie's artwork from fanart.tv, by TMDB or IMDb id.</summary>
    public class GetMovieImagesFromFanArtQuery : GetShowImagesFromFanArtQuery
    {
        protected override string UriSuffix => "movies/" + _id;

        public GetMovieImagesFromFanArtQuery(string id, string otherId, bool forceRefresh) : base(id, otherId, forceRefresh)
        {
        }

        protected override async Task<List<ShowImage>> ExecuteRemoteAsync(CancellationToken cancellationToken)
            => (await ExecuteGetAsync<FanArtMovieImagesDto>(cancellationToken).ConfigureAwait(false))?.ToShowImages(_showId);
    }
}
