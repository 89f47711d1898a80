/*
 * Declares every user-facing dialog, toast, chooser, share and external-page action that view
 * models can trigger. Most members return a Task, so callers can await the user's answer.
 */
using System;
using System.Threading.Tasks;
using MIROVIA.Core.ViewModels.Settings;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.Domain;
using MIROVIA.Views.Show;

namespace MIROVIA.Core.Infra
{
    public interface IMessageService
    {
        Task OpenContactMeMailAsync();
        Task DisplayAboutAsync();
        Task ShareLinkAsync(string textToShare, string url);
        Task DisplayChangeLogAsync();
        Task DisplayNewVersionScreenIfNecessaryAsync();
        Task<bool> DisplayUICustomizeNeededAsync();
        /// <summary>
        /// Both flags default to false, so a plain call shows a short toast at the default
        /// position.
        /// </summary>
        Task DisplayToastAsync(string text, bool atBottom = false, bool isLonger = false);
        Task DisplayCommentWithRepliesAsync(CommentViewModel text);
        /// <summary>
        /// Both arguments are optional, so this can be called with an exception, a message, both or
        /// neither.
        /// </summary>
        Task DisplayErrorToastAsync(Exception exception = null, string message = "");
        Task<bool> AskQuestionAsync(string title, string content);
        void DisplayEpisodeDetails(EpisodeWithShowInfo episodeWithShowInfo, DateTime? watchedAt);
        /// <summary>
        /// The bool return reports a result to the caller's back-key handling.
        /// </summary>
        bool HandleBackKey();
        void DisplayRateMe(bool displayLaterBton, Action onLike, Action onDislike);
        void DisplayPersonDetails(CastToDisplay castToDisplay);
        void OpenFacebookPage();
        Task DisplayLostAuthorizationTextAsync();
        Task DisplayAccountLockedAsync();
        /// <summary>
        /// The rating dialogs return the chosen rating as a float.
        /// </summary>
        Task<float> DisplayRateShowAsync(string showId, string title);
        Task<float> DisplayRateSeasonAsync(string showId, int season, string seasonId, string title);
        Task<float> DisplayRateMovieAsync(string id, string title);
        Task DisplayRateAnEpisodeAsync(EpisodeWithShowInfo episodeWithShowInfo);
        Task DisplaySetEpisodeAsSeenAtAGivenDateAsync(EpisodeViewModel episode);
        /// <summary>
        /// The return type is nullable, so null is a possible result, for example when no date is
        /// chosen.
        /// </summary>
        Task<DateTime?> AskForMovieSetAsSeenDateAsync(string title, string subtitle);
        void OpenPaypalDonationPage();
        Task DisplayCheckinEpisodeAsync(EpisodeViewModel episodeVm);
        Task DisplayCheckinMovieAsync(MovieInfo movieInfo);
        Task OpenContactMeReasonChooserAsync();
        /// <summary>
        /// The result is a nullable SetAsSeenAction, so callers must handle null.
        /// </summary>
        Task<SetAsSeenAction?> OpenSetAsSeenActionChooserAsync();
        Task AddACommentAsync(ShowInfo showInfo);
        Task AddACommentAsync(MovieInfo movieInfo);
        /// <summary>
        /// Choices are passed as a params array, so callers can list them inline, and the chosen
        /// string is returned.
        /// </summary>
        Task<string> OpenChooserAsync(string title, string subtitle, params string[] choices);
        Task SendTokenToDevByMail(string access_token);
        Task OpenJustWatchAsync(string title);
        /// <summary>
        /// previousValue lets the prompt start with existing text.
        /// </summary>
        Task<string> AskForTextAsync(string title, string subtitle, string previousValue);
    }
}
