/*
 * Data shapes for JSON returned by Trakt and by the fanart image service, plus conversion of
 * fanart entries into ShowImage objects. FanArtImageDto turns one image entry into a ShowImage,
 * and FanArtMovieImagesDto gathers every image array of a movie into a single list passed through
 * ShowImageComparer for de-duplication.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers;

namespace MIROVIA.DataAccess
{
    public class TraktEpisode
    {
        public int? season { get; set; }

        public int? number { get; set; }

        public string title { get; set; }

        public string overview { get; set; }

        public float? rating { get; set; }

        public int? votes { get; set; }

        public int? number_abs { get; set; }

        public Infra.Ids ids { get; set; }

        public DateTime? first_aired { get; set; }
    }

    public class TraktShow
    {
        public string title { get; set; }

        public Infra.Ids ids { get; set; }
    }

    public class FanArtImageDto
    {
        public string id { get; set; }
        public string url { get; set; }
        public string lang { get; set; }
        /// <summary>
        /// Arrives as text and is parsed into a number by ToShowImage.
        /// </summary>
        public string likes { get; set; }

        /// <summary>
        /// The Id joins show id, type and language with four hex characters from a new Guid: show
        /// 42, MovieLogo, en gives 42_MovieLogo_en_ plus four random hex digits, so each call
        /// yields a new Id. A null lang leaves that segment empty.
        /// </summary>
        public virtual ShowImage ToShowImage(ShowImageType type, string showId)
        {
            ShowImage s;
            s = new ShowImage
            {
                Id = showId + "_" + type.ToString() + "_" + lang + "_" + Guid.NewGuid().ToString("N").Substring(0, 4),
                Lang = lang,
                Url = url,
                Type = type,
                ShowId = showId,
                Origin = ShowImageOrigin.FanArt
            };
            // A missing or non-numeric likes value becomes -1.
            if (int.TryParse(likes, out var i))
            {
                s.Likes = i;
            }
            else
            {
                s.Likes = -1;
            }
            return s;
        }
    }

    class FanArtMovieImagesDto
    {
        public FanArtImageDto[] hdmovielogo { get; set; }
        public FanArtImageDto[] movielogo { get; set; }
        public FanArtImageDto[] movieposter { get; set; }
        public FanArtImageDto[] hdmovieclearart { get; set; }
        public FanArtImageDto[] moviebackground { get; set; }
        public FanArtImageDto[] moviebanner { get; set; }
        public FanArtImageDto[] moviethumb { get; set; }
        /// <summary>
        /// Every image is tagged with movieImdbId as its ShowId, and entries with a null or empty
        /// url are skipped. Images are added as thumbs, logos, banners, clear art, posters, then
        /// backgrounds, and that order decides which duplicate survives.
        /// </summary>
        public List<ShowImage> ToShowImages(string movieImdbId)
        {
            var r = new List<ShowImage>();

            if (moviethumb != null)
            {
                r.AddRange(moviethumb.Where(i => !string.IsNullOrEmpty(i.url)).Select(i => i.ToShowImage(ShowImageType.MovieThumb, movieImdbId)));
            }
            // movielogo is read only when hdmovielogo is present but empty; when hdmovielogo is
            // null, no logo of either kind is added.
            if (hdmovielogo != null)
            {
                if (hdmovielogo.Any())
                {
                    r.AddRange(hdmovielogo.Where(i => !string.IsNullOrEmpty(i.url)).Select(i => i.ToShowImage(ShowImageType.MovieLogo, movieImdbId)));
                }
                else if (movielogo != null)
                {
                    r.AddRange(movielogo.Where(i => !string.IsNullOrEmpty(i.url)).Select(i => i.ToShowImage(ShowImageType.MovieLogo, movieImdbId)));
                }
            }
            if (moviebanner != null)
            {
                r.AddRange(moviebanner.Where(i => !string.IsNullOrEmpty(i.url)).Select(i => i.ToShowImage(ShowImageType.MovieBanner, movieImdbId)));
            }
            if (hdmovieclearart != null)
            {
                r.AddRange(hdmovieclearart.Where(i => !string.IsNullOrEmpty(i.url)).Select(i => i.ToShowImage(ShowImageType.MovieArt, movieImdbId)));
            }
            if (movieposter != null)
            {
                r.AddRange(movieposter.Where(i => !string.IsNullOrEmpty(i.url)).Select(i => i.ToShowImage(ShowImageType.MoviePoster, movieImdbId)));
            }
            if (moviebackground != null)
            {
                r.AddRange(moviebackground.Where(i => !string.IsNullOrEmpty(i.url)).Select(i => i.ToShowImage(ShowImageType.MovieBackground, movieImdbId)));
            }

            // Distinct keeps the first image of each group that ShowImageComparer treats as equal.
            r = r.Distinct(Infra.ShowImageComparer.Instance).ToList();
            return r;
        }
    }
}
