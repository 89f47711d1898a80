using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using MIROVIA.Core.Common;
using MIROVIA.Core.Infra;
using MIROVIA.Core.ViewModels.MovieDetails;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.MoviesLists
{
    public class MovieInListViewModel : BaseViewModel, IMovieInfoHolder
    {
        /// <summary>
        /// Counts down from half of long.MaxValue, so padding ids stay far above any real movie id
        /// and below the ids the lists give to their group headers (long.MaxValue minus the page).
        /// </summary>
        private static long _uniqueIdPaddingGenerator = long.MaxValue / 2;

        private MovieInfoOnHome _movieInfo;

        /// <summary>
        /// Replaced when the stored record is read again, for example after an image sync.
        /// </summary>
        public MovieInfoOnHome MovieInfo
        {
            get { return _movieInfo; }
            set { SetProperty(ref _movieInfo, value); }
        }

        public bool IsWatched => MovieInfo?.IsWatched ?? false;

        public bool IsCollected => MovieInfo?.IsCollected ?? false;

        public bool IsWatchlisted => MovieInfo?.IsWatchlisted ?? false;

        public bool IsRated => MovieInfo?.IsRated ?? false;

        /// <summary>
        /// Reads and writes the stored record's flag, so every holder of the same record sees the
        /// change.
        /// </summary>
        public bool IsRecommended
        {
            get { return MovieInfo?.IsRecommended ?? false; }
            set
            {
                if (MovieInfo == null || MovieInfo.IsRecommended == value)
                {
                    return;
                }

                MovieInfo.IsRecommended = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The flags come from the stored record, so they are known from the start.
        /// </summary>
        public bool IsMovieManagedComputedOnce => true;

        public bool IsRecommendedComputed => true;

        public bool IsRecommendShouldBeHided => MovieDetailsViewModel.IsRecommendShouldBeHidedFor(MovieInfo?.Id);

        public MovieInListViewModel(MovieInfoOnHome movieInfoOnHome)
        {
            MovieInfo = movieInfoOnHome;
        }

        /// <summary>
        /// A padding item only fills the end of a group; its record carries nothing but a unique
        /// id, drawn once per item.
        /// </summary>
        public static MovieInListViewModel ForPadding()
        {
            var id = Interlocked.Decrement(ref _uniqueIdPaddingGenerator);
            return new MovieInListViewModel(new MovieInfoOnHome(id.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// The date of the list the movie is shown in: watched for the movies to rate, otherwise
        /// the date of the given status, or the most recent action for any other status. With
        /// withReleaseDate, the release date follows on a second line.
        /// </summary>
        public string SubtitleFor(MediaItemStatus mediaItemStatus, bool isItemsToRate, bool withReleaseDate)
        {
            var movieInfo = MovieInfo;
            if (movieInfo == null)
            {
                return string.Empty;
            }

            var status = isItemsToRate ? MediaItemStatus.Watched : mediaItemStatus;
            if (status != MediaItemStatus.Watched && status != MediaItemStatus.Collected && status != MediaItemStatus.Watchlist)
            {
                status = new Dictionary<MediaItemStatus, DateTime?>
                    {
                        { MediaItemStatus.Collected, movieInfo.CollectedAt },
                        { MediaItemStatus.Watched, movieInfo.WatchedAt },
                        { MediaItemStatus.Watchlist, movieInfo.WatchlistedAt }
                    }
                    .OrderByDescending(i => i.Value)
                    .First().Key;
            }

            string subtitle;
            switch (status)
            {
                case MediaItemStatus.Watched:
                    subtitle = FormatDate(Translations.MovieInList_WatchedAtFormat, movieInfo.WatchedAt);
                    break;
                case MediaItemStatus.Collected:
                    subtitle = FormatDate(Translations.MovieInList_CollectedAtFormat, movieInfo.CollectedAt);
                    break;
                default:
                    subtitle = FormatDate(Translations.MovieInList_WatchlistedAtFormat, movieInfo.WatchlistedAt);
                    break;
            }

            if (!withReleaseDate || string.IsNullOrEmpty(movieInfo.ReleasedAt))
            {
                return subtitle;
            }

            // A release date that does not parse is shown as stored.
            var releaseDate = string.Format(Translations.MovieInList_ReleaseAtFormat,
                movieInfo.ReleasedAtParsed == DateTime.MinValue
                    ? movieInfo.ReleasedAt
                    : DateFormatHelper.GetFormattedValueForDate(movieInfo.ReleasedAtParsed));

            return string.IsNullOrEmpty(subtitle) ? releaseDate : subtitle + Environment.NewLine + releaseDate;
        }

        private static string FormatDate(string format, DateTime? date)
        {
            return date.HasValue
                ? string.Format(format, DateFormatHelper.GetFormattedValueForDate(date.Value))
                : string.Empty;
        }
    }
}
