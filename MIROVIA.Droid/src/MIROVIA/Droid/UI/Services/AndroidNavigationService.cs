/*
 * Opens Android activities for the app's pages on behalf of the shared navigation interface,
 * always starting them from the activity that CrossCurrentActivity reports as current. Pages that
 * need input get a small dictionary of strings flattened into one query-string-like extra:
 * key=value pairs joined by '&', each value percent-escaped, stored under ExtraKey. The opened
 * view reads the extra back through GetParameters, which splits and unescapes the same format.
 * Several methods also set the static IsFirstNavigationAlreadyDone flag. List creation and
 * full-screen images are handed to the Android message service instead of opening an activity
 * here.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Plugin.CurrentActivity;
using System;
using System.Collections.Generic;
using System.Linq;
using MIROVIA.Common;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.Core.ViewModels.UserLists;
using MIROVIA.Domain.Enums;
using MIROVIA.Droid.UI.Views;
using MIROVIA.Droid.UI.Views.AddShowToAList;
using MIROVIA.Droid.UI.Views.Recommendations;
using MIROVIA.Droid.UI.Views.ShowStatusChanges;
using MIROVIA.Droid.UI.Views.UserHistory;
using MIROVIA.Droid.UI.Views.UserLists;
using MIROVIA.Helpers.IOC;
using Uri = System.Uri;

namespace MIROVIA.Droid.UI.Services
{
    /// <summary>
    /// Holds no instance state; the only shared state is the static flag below, so every instance
    /// behaves the same.
    /// </summary>
    public class AndroidNavigationService : INavigationService
    {
        #region Vars

        /// <summary>
        /// The single extra name under which every parameterized navigation stores its encoded
        /// string and under which GetParameters looks it up, so sender and reader must agree on it.
        /// </summary>
        public const string ExtraKey = "ExtraKey";

        #endregion

        #region First nagivation

        /// <summary>
        /// Set to true by the home, show, movie, people, genre, recommendations and history
        /// navigations and never reset in this class; the other navigations leave it unchanged.
        /// </summary>
        internal static bool IsFirstNavigationAlreadyDone;

        #endregion

        #region Methods

        public void NavigateToHomePage()
        {
            IsFirstNavigationAlreadyDone = true;
            Log.Warn("MIROVIA", "spaslh naviagation service");
            // On API 21 and up the page is started through an explicit Intent with null options,
            // and older versions use the type-based StartActivity overload; both open HomeView.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Intent intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(HomeView));
                CrossCurrentActivity.Current.Activity.StartActivity(intent, null);
            }
            else
            {
                CrossCurrentActivity.Current.Activity.StartActivity(typeof(HomeView));
            }
        }

        public void NavigateBack()
        {
            // Closes whatever activity is current, returning to the one below it on the back
            // stack; the null-conditional makes this a no-op when no activity is tracked.
            CrossCurrentActivity.Current.Activity?.Finish();
        }

        public void NavigateToDonationPage()
        {
            CrossCurrentActivity.Current.Activity.StartActivity(typeof(DonationView));
        }

        public void NavigateToStartupPage(bool autoConnect = false)
        {
            Dictionary<string, string> parameters =
                new Dictionary<string, string>
                {
                    {"AutoConnect", autoConnect.ToString()},
                };

            // With autoConnect true this yields "AutoConnect=True", since bool.ToString gives
            // "True" or "False".
            string logParameters = string.Join("&", parameters.Select(k => k.Key + "=" + Uri.EscapeDataString(k.Value)));

            Intent intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(StartupView));
            intent.PutExtra(ExtraKey, logParameters);

            CrossCurrentActivity.Current.Activity.StartActivity(intent);
        }

        public void NavigateToListContentPage(string listId)
        {
            // A null or empty id opens nothing and returns silently.
            if (string.IsNullOrEmpty(listId))
            {
                return;
            }
            Dictionary<string, string> parameters =
                new Dictionary<string, string>
                {
                    {"id", listId},
                };

            // Escaping stops '&' and '=' inside a value from breaking the split in GetParameters;
            // for example "a&b" is stored as "a%26b".
            string logParameters = string.Join("&", parameters.Select(k => k.Key + "=" + Uri.EscapeDataString(k.Value)));

            var intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(ListContentView));
            intent.PutExtra(ExtraKey, logParameters);

            CrossCurrentActivity.Current.Activity.StartActivity(intent);
        }

        public void NavigateToAddMediaItemToAListPage(string itemId, MediaItemType mediaItemType,string? showTitle)
        {
            // ToString("G") stores the enum member name, and a null title becomes an empty value,
            // producing "dpt=".
            Dictionary<string, string> parameters =
                new Dictionary<string, string>
                {
                    {"sId", itemId},
                    {"MediaItemType", mediaItemType.ToString("G")},
                    {"dpt", showTitle ?? string.Empty},
                };

            string logParameters = string.Join("&", parameters.Select(k => k.Key + "=" + Uri.EscapeDataString(k.Value)));

            var intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(AddMediaItemToAListView));
            intent.PutExtra(ExtraKey, logParameters);

            CrossCurrentActivity.Current.Activity.StartActivity(intent);
        }

        public void NavigateToShowPageUsingTmdbId(string tmdbId, string? title = "", bool displayShowInfo = false, int? year = null)
        {
            IsFirstNavigationAlreadyDone = true;

            // Normalizing to empty first matters because Uri.EscapeDataString throws on null.
            title ??= string.Empty;

            Dictionary<string, string> parameters =
                new Dictionary<string, string>
                {
                    {"TmdbId", tmdbId},
                    {"dpt", Uri.EscapeDataString(title)},
                    {"DisplayShowInfo",displayShowInfo.ToString()},
                };

            if (year.HasValue)
            {
                // Added only when a year is given, so ShowYear is optional for the reader;
                // int?.ToString gives plain digits such as "2014".
                parameters.Add("ShowYear", year.ToString());
            }

            // The ?? guards against a null tmdbId, which would otherwise make Uri.EscapeDataString
            // throw; the value is then sent as empty.
            string logParameters = string.Join("&", parameters.Select(k => k.Key + "=" + Uri.EscapeDataString(k.Value ?? string.Empty)));

            Intent intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(ShowDetailsView));
            intent.PutExtra(ExtraKey, logParameters);

            CrossCurrentActivity.Current.Activity.StartActivity(intent);
        }
        public void NavigateToShowPage(string showId, string? title, string episodeIdToOpen = "", bool displayShowInfo = false, bool isRecommendations = false, string posterUrl = "", string overview = "", int? year = null)
        {
            IsFirstNavigationAlreadyDone = true;

            overview ??= string.Empty;
            title ??= string.Empty;

            Dictionary<string, string> parameters =
                new Dictionary<string, string>
                {
                    {"id", showId},
                    {"dpt", Uri.EscapeDataString(title ?? string.Empty)},
                    {"EpisodeToOpenId",episodeIdToOpen},
                    {"DisplayShowInfo",displayShowInfo.ToString()},
                    {"IsARecommandation",Uri.EscapeDataString(isRecommendations.ToString())},
                    {"ShowOverview",Uri.EscapeDataString(overview ?? string.Empty)},
                };

            // The poster key is left out instead of sent empty when no URL is given.
            if (string.IsNullOrEmpty(posterUrl) == false)
            {
                parameters.Add("dpi", Uri.EscapeDataString(posterUrl ?? string.Empty));
            }

            if (year.HasValue)
            {
                parameters.Add("ShowYear", year.ToString());
            }

            // This join has no null guard, so showId and episodeIdToOpen must be non-null by this
            // point or EscapeDataString throws.
            string logParameters = string.Join("&", parameters.Select(k => k.Key + "=" + Uri.EscapeDataString(k.Value)));

            Intent intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(ShowDetailsView));
            intent.PutExtra(ExtraKey, logParameters);

            CrossCurrentActivity.Current.Activity.StartActivity(intent);
        }

        /// <summary>
        /// Same encoding as NavigateToMoviePage, except that the id goes under TmdbId and no
        /// recommendation flag is sent; both open MovieDetailsView.
        /// </summary>
        public void NavigateToMoviePageUsingTmdbId(string movieId, string title, string overview = "", int? year = null, string tagLine = "", string posterUrl = "")
        {
            IsFirstNavigationAlreadyDone = true;

            overview ??= string.Empty;
            title ??= string.Empty;

            Dictionary<string, string> parameters =
                new Dictionary<string, string>
                {
                    {"TmdbId", movieId},
                    {"dpt", Uri.EscapeDataString(title ?? string.Empty)},
                    {"Tagline",tagLine},
                    {"ShowOverview",Uri.EscapeDataString(overview ?? string.Empty)},
                };

            if (string.IsNullOrEmpty(posterUrl) == false)
            {
                parameters.Add("dpi", Uri.EscapeDataString(posterUrl ?? string.Empty));
            }

            if (year.HasValue)
            {
                parameters.Add("ShowYear", year.ToString());
            }

            string logParameters = string.Join("&", parameters.Select(k => k.Key + "=" + Uri.EscapeDataString(k.Value)));

            Intent intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(MovieDetailsView));
            intent.PutExtra(ExtraKey, logParameters);

            CrossCurrentActivity.Current.Activity.StartActivity(intent);
        }

        public void NavigateToMoviePage(string movieId, string title, string overview = "", int? year = null, string tagLine = "", string posterUrl = "", bool isRecommendation = false)
        {
            IsFirstNavigationAlreadyDone = true;

            overview ??= string.Empty;
            title ??= string.Empty;

            Dictionary<string, string> parameters =
                new Dictionary<string, string>
                {
                    {"id", movieId},
                    {"dpt", Uri.EscapeDataString(title ?? string.Empty)},
                    {"Tagline",tagLine},
                    {"IsARecommandation", isRecommendation.ToString()},
                    {"ShowOverview",Uri.EscapeDataString(overview ?? string.Empty)},
                };

            if (string.IsNullOrEmpty(posterUrl) == false)
            {
                parameters.Add("dpi", Uri.EscapeDataString(posterUrl ?? string.Empty));
            }

            if (year.HasValue)
            {
                parameters.Add("ShowYear", year.ToString());
            }

            string logParameters = string.Join("&", parameters.Select(k => k.Key + "=" + Uri.EscapeDataString(k.Value ?? string.Empty)));

            Intent intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(MovieDetailsView));
            intent.PutExtra(ExtraKey, logParameters);

            CrossCurrentActivity.Current.Activity.StartActivity(intent);
        }

        /// <summary>
        /// Reverses the navigation methods' encoding: the extra is split on '&amp;' into pairs and
        /// each pair on '=', the first piece becoming the key and the unescaped second piece the
        /// value. A missing or empty extra yields an empty dictionary. For example
        /// "id=42&amp;dpt=A%20B" gives id mapped to "42" and dpt mapped to "A B".
        /// </summary>
        public static Dictionary<string, string> GetParameters(Intent intent)
        {
            string? extraParameters = intent.GetStringExtra(ExtraKey);

            if (string.IsNullOrEmpty(extraParameters))
            {
                return new Dictionary<string, string>();
            }
            // Values hold no raw '=' because they were escaped, so k[1] is the whole value, and
            // keys came from a dictionary, so ToDictionary meets no duplicates.
            var extraParametersDic = extraParameters.Split('&').Select(s => s.Split('=')).ToDictionary(k => k[0], k => Uri.UnescapeDataString(k[1]));

            return extraParametersDic;
        }

        public void NavigateToPeoplePage(CastToDisplay castToDisplay)
        {
            IsFirstNavigationAlreadyDone = true;

            Dictionary<string, string> parameters =
                new Dictionary<string, string>
                {
                    {"id", castToDisplay.ShowPeople.Id},
                    {"TmdbId", castToDisplay.ShowPeople.TmdbId},
                };

            string logParameters = string.Join("&", parameters.Select(k => k.Key + "=" + Uri.EscapeDataString(k.Value)));

            Intent intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(PeopleView));
            intent.PutExtra(ExtraKey, logParameters);

            CrossCurrentActivity.Current.Activity.StartActivity(intent);
        }

        public void NavigateToSettingsPage()
        {
            CrossCurrentActivity.Current.Activity.StartActivity(typeof(SettingsView));
        }

        public void NavigateToUserListsPage()
        {
            Intent intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(UserListsView));
            CrossCurrentActivity.Current.Activity.StartActivity(intent);

        }
        /// <summary>
        /// Opens no activity: list creation is shown by the message service, which the as-cast
        /// requires to be an AndroidMessageService.
        /// </summary>
        public void NavigateToCreateAListPage(UserListViewModel item)
        {
            (ServiceLocatorMirovia.MessageService as AndroidMessageService).DisplayListCreationViewAsync(item);
        }

        /// <summary>
        /// Also delegated to the Android message service instead of starting an activity.
        /// </summary>
        public void DisplayImageFullScreen(string imageUrl)
        {
            (ServiceLocatorMirovia.MessageService as AndroidMessageService).DisplayImageFullScreen(imageUrl);
        }

        public void NavigateToShowStatusChangesPage()
        {
            CrossCurrentActivity.Current.Activity.StartActivity(typeof(ShowStatusChangesView));
        }

        public void NavigateToMoviesListsPage()
        {
            CrossCurrentActivity.Current.Activity.StartActivity(typeof(MoviesListsView));
        }

        public void NavigateToTopGenrePage(string genre, MediaItemType mediaItemType)
        {
            IsFirstNavigationAlreadyDone = true;

            Dictionary<string, string> parameters =
                new Dictionary<string, string>
                {
                    {"Genre", genre},
                    {"MediaItemType", mediaItemType.ToString("G")},
                };

            string logParameters = string.Join("&", parameters.Select(k => k.Key + "=" + Uri.EscapeDataString(k.Value)));

            Intent intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(Views.Genre.GenreView));
            intent.PutExtra(ExtraKey, logParameters);

            CrossCurrentActivity.Current.Activity.StartActivity(intent);
        }

        public void NavigateToPersonalRecommendationsPage(MediaItemType mediaItemType)
        {
            IsFirstNavigationAlreadyDone = true;

            Dictionary<string, string> parameters =
                new Dictionary<string, string>
                {
                    {"MediaItemType", mediaItemType.ToString("G")},
                };

            string logParameters = string.Join("&", parameters.Select(k => k.Key + "=" + Uri.EscapeDataString(k.Value)));

            Intent intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(RecommendationView));
            intent.PutExtra(ExtraKey, logParameters);

            CrossCurrentActivity.Current.Activity.StartActivity(intent);
        }

        public void NavigateToUserHistoryPage()
        {
            // Sets the flag like the other content pages but passes no extra.
            IsFirstNavigationAlreadyDone = true;
            Intent intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(UserHistoryView));
            CrossCurrentActivity.Current.Activity.StartActivity(intent);
        }

        #endregion
    }
}
