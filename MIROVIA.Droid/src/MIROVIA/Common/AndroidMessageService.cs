/*
 * Implements IMessageService on Android by turning every question into an AlertDialog built on the
 * main thread. ShowDialogAsync links the dialog's buttons and its dismissal to a
 * TaskCompletionSource that callers await. Full-screen views go through ShowPopupWindow, which
 * keeps at most one tracked popup in _displayedPopupWindow so HandleBackKey can close it. Links,
 * mails and sharing start intents through StartActivitySafe, which logs failures instead of
 * throwing. Rating, comment, check-in and list flows ask first, then call a query or manager, and
 * finish with a done toast or an error toast.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Plugin.CurrentActivity;
using Square.Picasso;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.Infra;
using MIROVIA.Core.strings.ChangelogiOS;
using MIROVIA.Core.ViewModels.Checkin;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.Core.ViewModels.MovieDetails;
using MIROVIA.Core.ViewModels.Settings;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.Core.ViewModels.UserLists;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Droid;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Views;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.Views.Show;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Uri = Android.Net.Uri;

namespace MIROVIA.Common
{
    /// <summary>
    /// Dialogs, toasts, choosers and popups over the current activity. Every view is built on the
    /// main thread; the tasks end when the user answers (a dialog closed with the back key answers
    /// "no", null or empty). Without a current activity nothing is shown and the default answer is
    /// returned.
    /// </summary>
    public class AndroidMessageService : IMessageService
    {
        /// <summary>
        /// Recipient of every mail that SendMail composes.
        /// </summary>
        private const string ContactMail = "contact@lorvavex.com";
        private const string FacebookPageUrl = "https://www.facebook.com/lorvavex";
        private const string PaypalDonationUrl = "https://www.paypal.me/lorvavex";
        /// <summary>
        /// Used both to prefill the date field and, joined with TimeInputFormat and a space, as the
        /// exact pattern that parses it back, so the two must stay in step.
        /// </summary>
        private const string DateInputFormat = "yyyy-MM-dd";
        private const string TimeInputFormat = "HH:mm";

        /// <summary>
        /// The full-screen popup shown (episode details, quick peek, image), closed by the back key.
        /// </summary>
        private PopupWindow _displayedPopupWindow;

        /// <summary>
        /// Null when no activity is in the foreground. Each builder checks it before inflating
        /// anything.
        /// </summary>
        private static Activity CurrentActivity => CrossCurrentActivity.Current.Activity;

        /// <summary>
        /// Three-part version (major.minor.build), or empty when the assembly has none. It goes
        /// into the about text, the change log title and mails, and is compared as a string with
        /// the saved version, so changing its format makes the change log show once more.
        /// </summary>
        private static string AppVersion => typeof(AndroidMessageService).Assembly.GetName().Version?.ToString(3) ?? string.Empty;

        #region Main thread helpers

        private static void RunOnMainThread(Action action)
        {
            // With no dispatcher, the action runs directly on the calling thread.
            var dispatcher = ServiceLocatorMirovia.MainThreadDispatcher;
            if (dispatcher != null)
            {
                dispatcher.RequestMainThreadAction(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Builds the dialog on the main thread; the builder receives the completion source and
        /// sets the answer, and a dialog dismissed without an answer gives defaultValue.
        /// </summary>
        private static Task<T> ShowDialogAsync<T>(T defaultValue, Func<Activity, TaskCompletionSource<T>, AlertDialog.Builder> build)
        {
            // RunContinuationsAsynchronously keeps the awaiting caller from running inline inside
            // an Android click or dismiss callback on the UI thread.
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            RunOnMainThread(() =>
            {
                try
                {
                    var activity = CurrentActivity;
                    if (activity == null)
                    {
                        tcs.TrySetResult(defaultValue);
                        return;
                    }

                    // build receives tcs so its button handlers can set the answer before the
                    // dialog closes.
                    var dialog = build(activity, tcs).Create();
                    // A button click also dismisses the dialog, but its handler has already set
                    // the result, so this TrySetResult then does nothing. Only a close without a
                    // button (back key, touch outside) yields defaultValue.
                    dialog.DismissEvent += (_, __) => tcs.TrySetResult(defaultValue);
                    dialog.Show();
                }
                catch (Exception ex)
                {
                    // A failure while building or showing is logged and turned into the default
                    // answer, so awaiting callers don't get an exception from here.
                    ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidMessageService), nameof(ShowDialogAsync));
                    tcs.TrySetResult(defaultValue);
                }
            });
            return tcs.Task;
        }

        private static Task ShowMessageAsync(string title, string message)
        {
            // The bool is only a completion signal: OK gives true, a dismiss gives false, and
            // callers ignore the value.
            return ShowDialogAsync(false, (activity, tcs) => new AlertDialog.Builder(activity)
                .SetTitle(title)
                .SetMessage(message)
                .SetPositiveButton(Translations.Frame_Code_OkButton, (_, __) => tcs.TrySetResult(true)));
        }

        private static void StartActivitySafe(Intent intent, string action)
        {
            try
            {
                // Falls back to the application context when no activity is shown.
                var context = (Context)CurrentActivity ?? Application.Context;
                if (context is not Activity)
                {
                    // Android rejects startActivity from a non-activity context unless NewTask is
                    // set.
                    intent.AddFlags(ActivityFlags.NewTask);
                }

                context.StartActivity(intent);
            }
            catch (Exception ex)
            {
                // For example, when no app handles the intent, the failure is logged under the
                // caller's action name and nothing is rethrown.
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidMessageService), action);
            }
        }

        private static void OpenUrl(string url, string action)
        {
            StartActivitySafe(new Intent(Intent.ActionView, Uri.Parse(url)), action);
        }

        private void ShowPopupWindow(View content, Action onDismiss = null)
        {
            var activity = CurrentActivity;
            if (activity == null)
            {
                onDismiss?.Invoke();
                return;
            }

            // The popup fills the screen. The last argument makes it focusable.
            var popupWindow = new PopupWindow(content, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent, true);
            popupWindow.DismissEvent += (_, __) =>
            {
                // Clears the field only while it still points to this popup, so a late dismiss of
                // an older popup can't forget a newer one.
                if (_displayedPopupWindow == popupWindow)
                {
                    _displayedPopupWindow = null;
                }

                // onDismiss runs on every close of this popup, whatever caused it. Quick peeks
                // rely on this to end their task.
                onDismiss?.Invoke();
            };
            // Only one tracked popup at a time: showing a new one dismisses the previous one,
            // which also runs its own onDismiss.
            _displayedPopupWindow?.Dismiss();
            _displayedPopupWindow = popupWindow;
            // Centred on the activity's decor view, so it covers the whole window.
            popupWindow.ShowAtLocation(activity.Window.DecorView, GravityFlags.Center, 0, 0);
        }

        #endregion

        #region Toasts

        /// <summary>
        /// The task ends once the toast is posted, not when it disappears.
        /// </summary>
        public async Task DisplayToastAsync(string text, bool atBottom = false, bool isLonger = false)
        {
            await DisplayToastInternalAsync(text, isLonger);
        }

        /// <summary>
        /// Returns the toast shown, so the caller can show it again or cancel it.
        /// </summary>
        public Task<Toast> DisplayToastInternalAsync(string text, bool isLong)
        {
            // Completes with the toast once it is shown, or with null if creating it failed.
            var tcs = new TaskCompletionSource<Toast>(TaskCreationOptions.RunContinuationsAsynchronously);
            RunOnMainThread(() =>
            {
                try
                {
                    // Uses the application context, so a toast can appear even with no current
                    // activity.
                    var toast = Toast.MakeText(Application.Context, text, isLong ? ToastLength.Long : ToastLength.Short);
                    toast.Show();
                    tcs.TrySetResult(toast);
                }
                catch (Exception ex)
                {
                    ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidMessageService), nameof(DisplayToastInternalAsync));
                    tcs.TrySetResult(null);
                }
            });
            return tcs.Task;
        }

        public Task DisplayErrorToastAsync(Exception exception = null, string message = "")
        {
            if (string.IsNullOrEmpty(message))
            {
                // The text follows the exception type. An IOException whose message contains
                // "space" in any case, such as "No space left on device", gets the no-space text.
                // A null or other exception gets the generic text.
                message = exception switch
                {
                    TraktNotAvailableException => Translations.Global_Error_SyncFailureBecauseOfTrakt,
                    System.IO.IOException io when io.Message?.IndexOf("space", StringComparison.OrdinalIgnoreCase) >= 0 => Translations.Global_Error_NoMoreSpaceOnDeviceException,
                    _ => Translations.Error_GenericText_Part1_Text,
                };
            }

            // Error toasts use the long duration.
            return DisplayToastAsync(message, false, true);
        }

        #endregion

        #region Questions and choosers

        public Task<bool> AskQuestionAsync(string title, string content)
        {
            // The back key, like Cancel, gives false.
            return ShowDialogAsync(false, (activity, tcs) => new AlertDialog.Builder(activity)
                .SetTitle(title)
                .SetMessage(content)
                .SetPositiveButton(Translations.Frame_Code_YesButton, (_, __) => tcs.TrySetResult(true))
                .SetNegativeButton(Translations.Global_Cancel, (_, __) => tcs.TrySetResult(false)));
        }

        /// <summary>
        /// The subtitle is the dialog's message; null when closed without a choice.
        /// </summary>
        public Task<string> OpenChooserAsync(string title, string subtitle, params string[] choices)
        {
            // A null params array becomes empty, so SetItems and ElementAtOrDefault get a real
            // array.
            choices ??= new string[0];
            return ShowDialogAsync<string>(null, (activity, tcs) => new AlertDialog.Builder(activity)
                .SetTitle(string.IsNullOrEmpty(subtitle) ? title : $"{title}\n{subtitle}")
                .SetItems(choices, (_, e) => tcs.TrySetResult(choices.ElementAtOrDefault(e.Which))));
        }

        /// <summary>
        /// Cancel, or the back key, gives previousValue back, so the caller keeps what it had.
        /// </summary>
        public Task<string> AskForTextAsync(string title, string subtitle, string previousValue)
        {
            return ShowDialogAsync(previousValue, (activity, tcs) =>
            {
                // Shares the text-input layout with comments and check-ins. The spoiler box is
                // hidden here because it has no meaning for plain text.
                var view = activity.LayoutInflater.Inflate(Resource.Layout.message_text_input, null);
                view.FindViewById<TextView>(Resource.Id.messageService_subtitle).Text = subtitle;
                view.FindViewById<View>(Resource.Id.messageService_spoilerCheckBox).Visibility = ViewStates.Gone;
                var input = view.FindViewById<EditText>(Resource.Id.messageService_textInput);
                // Prefilled, so validating without edits returns previousValue unchanged.
                input.Text = previousValue;
                return new AlertDialog.Builder(activity)
                    .SetTitle(title)
                    .SetView(view)
                    .SetPositiveButton(Translations.Global_Validate, (_, __) => tcs.TrySetResult(input.Text))
                    .SetNegativeButton(Translations.Global_Cancel, (_, __) => tcs.TrySetResult(previousValue));
            });
        }

        public async Task<SetAsSeenAction?> OpenSetAsSeenActionChooserAsync()
        {
            // actions and labels line up by index. The chosen label is mapped back through
            // IndexOf, so both arrays must keep the same order.
            var actions = new[] { SetAsSeenAction.SetAsSeenAtCurrentDate, SetAsSeenAction.SetAsSeenAtAiredDate, SetAsSeenAction.SetAsSeenAtAGivenDate };
            var labels = new[]
            {
                Translations.Settings_SetAsSeenBehavior_Code_SetAsSeenAtCurrentDate,
                Translations.Settings_SetAsSeenBehavior_Code_SetAsSeenAtAiredDate,
                Translations.Settings_SetAsSeenBehavior_Code_SetAsSeenAtAGivenDate,
            };

            var choice = await OpenChooserAsync(Translations.SetAsSeenBehavior_WhatToDoQuestion, string.Empty, labels);
            var index = Array.IndexOf(labels, choice);
            // A dismissed chooser gives null, IndexOf gives -1, and the result is null.
            return index < 0 ? null : actions[index];
        }

        public async Task OpenContactMeReasonChooserAsync()
        {
            var reason = await OpenChooserAsync(Translations.Home_Menu_ContactMe_Text, string.Empty,
                Translations.Home_Menu_ContactMe_Reason_DataMissing,
                Translations.Home_Menu_ContactMe_Reason_WannaTalk,
                Translations.Home_Menu_ContactMe_Reason_OtherReason);
            // Closing the chooser sends no mail.
            if (reason == null)
            {
                return;
            }

            // The subject is the format text, " - " and the chosen reason text.
            SendMail($"{Translations.RateMe_Code_MailSubjectFormat} - {reason}", string.Empty, nameof(OpenContactMeReasonChooserAsync));
        }

        public Task<bool> DisplayUICustomizeNeededAsync()
        {
            return ShowDialogAsync(false, (activity, tcs) => new AlertDialog.Builder(activity)
                .SetTitle(Translations.Settings_MainUiCustomizationHeader_Header)
                .SetMessage(Translations.Donation_ExplanationTextPart_Text)
                .SetPositiveButton(Translations.Donation_Button_UICustomize_Text, (_, __) =>
                {
                    // The answer is set before navigating, so the awaiting caller sees true even
                    // if navigation is slow.
                    tcs.TrySetResult(true);
                    ServiceLocatorMirovia.NavigationService.NavigateToDonationPage();
                })
                .SetNegativeButton(Translations.Global_Cancel, (_, __) => tcs.TrySetResult(false)));
        }

        #endregion

        #region Dates

        /// <summary>
        /// Null when cancelled or when the date typed cannot be read.
        /// </summary>
        private static Task<DateTime?> AskForDateAsync(string title, string subtitle)
        {
            return ShowDialogAsync<DateTime?>(null, (activity, tcs) =>
            {
                // Both fields start at the current local date and time, so validating at once
                // means "now".
                var now = DateTime.Now;
                var view = activity.LayoutInflater.Inflate(Resource.Layout.message_date_input, null);
                view.FindViewById<TextView>(Resource.Id.messageService_subtitle).Text = subtitle;
                var dateInput = view.FindViewById<EditText>(Resource.Id.messageService_dateInput);
                var timeInput = view.FindViewById<EditText>(Resource.Id.messageService_timeInput);
                dateInput.Text = now.ToString(DateInputFormat, CultureInfo.InvariantCulture);
                timeInput.Text = now.ToString(TimeInputFormat, CultureInfo.InvariantCulture);
                return new AlertDialog.Builder(activity)
                    .SetTitle(title)
                    .SetView(view)
                    .SetPositiveButton(Translations.SetAsSeenAtAGivenDate_Button_SetAsSeen, (_, __) =>
                    {
                        // A blank time becomes "00:00", so a bare date means local midnight. A
                        // null date text leaves only " 00:00", which does not parse.
                        var text = $"{dateInput.Text?.Trim()} {(string.IsNullOrWhiteSpace(timeInput.Text) ? "00:00" : timeInput.Text.Trim())}";
                        // The text must match the pattern exactly in the invariant culture.
                        // AssumeLocal gives a Local-kind value that ToUniversalTime can convert.
                        // Unreadable text gives null, the same as Cancel.
                        tcs.TrySetResult(DateTime.TryParseExact(text, DateInputFormat + " " + TimeInputFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var date)
                            ? date
                            : null);
                    })
                    .SetNegativeButton(Translations.Global_Cancel, (_, __) => tcs.TrySetResult(null));
            });
        }

        public Task<DateTime?> AskForMovieSetAsSeenDateAsync(string title, string subtitle)
        {
            // Movies use the same date dialog. The caller receives local time.
            return AskForDateAsync(title, subtitle);
        }

        public async Task DisplaySetEpisodeAsSeenAtAGivenDateAsync(EpisodeViewModel episode)
        {
            // Without an episode no dialog is shown.
            if (episode?.Episode == null)
            {
                return;
            }

            // Missing show info gives empty parts instead of an exception, leaving just " - " and
            // the number.
            var title = $"{episode.ParentVm?.ShowInfo?.Title} - {episode.DisplayableEpisodeNumber}";
            var date = await AskForDateAsync(Translations.ShowDetails_EpisodeMenu_MarkAsSeenAtAGivenDate_Content, title);
            if (date == null)
            {
                return;
            }

            try
            {
                // The chosen local time is converted to UTC before it is stored.
                await episode.SetAsSeenAtADateAsync(date.Value.ToUniversalTime());
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidMessageService), nameof(DisplaySetEpisodeAsSeenAtAGivenDateAsync));
                await DisplayErrorToastAsync(ex);
            }
        }

        #endregion

        #region Information dialogs

        public Task DisplayAboutAsync()
        {
            // The version fills the description format.
            return ShowMessageAsync(Translations.Home_UserMenu_About_Content, string.Format(Translations.About_DescriptionFormat, AppVersion));
        }

        /// <summary>
        /// The intro, then the changes (ChangelogStrings, in the UI language when translated),
        /// newest first.
        /// </summary>
        public Task DisplayChangeLogAsync()
        {
            // The title carries the version. The message is the intro, a line break, then every
            // entry, one per line.
            return ShowMessageAsync(string.Format(Translations.Changelog_CurrentVersionFormat, AppVersion), Translations.ChangeLog_Intro + Environment.NewLine + ChangeLogEntries());
        }

        private static string ChangeLogEntries()
        {
            try
            {
                // Only the two-letter UI language selects a set: "fr" and "pt" have their own, and
                // every other language gets the default set.
                var resources = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName switch
                {
                    "fr" => ChangelogStrings_fr.ResourceManager,
                    "pt" => ChangelogStrings_pt.ResourceManager,
                    _ => ChangelogStrings.ResourceManager,
                };
                // Asks for the invariant set, creating it if needed and without falling back to
                // parent cultures. Non-string resources are skipped. Keys are sorted in descending
                // ordinal order, so with keys "v3" and "v2", "v3" comes first.
                var entries = resources.GetResourceSet(CultureInfo.InvariantCulture, true, false)?
                    .Cast<System.Collections.DictionaryEntry>()
                    .Where(e => e.Value is string)
                    .OrderByDescending(e => (string)e.Key, StringComparer.Ordinal)
                    .Select(e => (string)e.Value);
                // A missing set gives an empty list instead of failing.
                return entries == null ? string.Empty : string.Join(Environment.NewLine, entries);
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidMessageService), nameof(ChangeLogEntries));
                return string.Empty;
            }
        }

        /// <summary>
        /// The change log shows once after an update; a first install shows nothing.
        /// </summary>
        public async Task DisplayNewVersionScreenIfNecessaryAsync()
        {
            var settings = LocalSettingsService.Instance;
            var lastSeenVersion = settings.ChangeLog_LastSeenVersion;
            // Nothing to show when the saved version matches and no display is pending.
            if (lastSeenVersion == AppVersion && !settings.ChangeLog_IsNewVersionToDisplay)
            {
                return;
            }

            // Saved before showing, so a crash or a second call does not show the log again.
            settings.ChangeLog_LastSeenVersion = AppVersion;
            settings.ChangeLog_IsNewVersionToDisplay = false;
            if (string.IsNullOrEmpty(lastSeenVersion))
            {
                // A first install has no saved version: it records the current one and shows
                // nothing.
                return;
            }

            // For example, saved "1.4.0" with app "1.5.0": the saved value becomes "1.5.0" and the
            // log shows, and the next start returns at the first check.
            await DisplayChangeLogAsync();
        }

        public Task DisplayLostAuthorizationTextAsync()
        {
            return ShowMessageAsync(Translations.Trakt_LostAuthorizationTitle, Translations.Trakt_LostAuthorizationContent);
        }

        public Task DisplayAccountLockedAsync()
        {
            return ShowMessageAsync(Translations.Trakt_AccountLockedTitle, Translations.Trakt_AccountLockedContent);
        }

        public void DisplayRateMe(bool displayLaterBton, Action onLike, Action onDislike)
        {
            // Not awaited. The buttons run the callbacks, and closing without a button runs
            // neither.
            ShowDialogAsync(false, (activity, tcs) =>
            {
                var builder = new AlertDialog.Builder(activity)
                    .SetTitle(Translations.RateMe_Title_Text)
                    .SetMessage(Translations.RateMe_Content_Text)
                    .SetPositiveButton(Translations.RateMe_Like_Text, (_, __) =>
                    {
                        // Like and dislike both count as an answer. Later gives false. Nothing
                        // reads the result.
                        tcs.TrySetResult(true);
                        onLike?.Invoke();
                    })
                    .SetNegativeButton(Translations.RateMe_DisLike_Text, (_, __) =>
                    {
                        tcs.TrySetResult(true);
                        onDislike?.Invoke();
                    });
                // The Later button is added only on request.
                if (displayLaterBton)
                {
                    builder.SetNeutralButton(Translations.RateMe_Later_Content, (_, __) => tcs.TrySetResult(false));
                }

                return builder;
            });
        }

        /// <summary>
        /// The comment, then its replies as they load.
        /// </summary>
        public async Task DisplayCommentWithRepliesAsync(CommentViewModel text)
        {
            var comment = text?.Comment;
            if (comment == null)
            {
                return;
            }

            var message = comment.Text;
            // Replies are fetched only when the comment reports some.
            if (comment.Replies > 0)
            {
                try
                {
                    var replies = await new GetCommentsRepliesQuery(comment.Id).ExecuteAsync();
                    if (replies != null && replies.Any())
                    {
                        // Each reply becomes "name : text", with a blank line between the comment
                        // and each reply.
                        message += Environment.NewLine + Environment.NewLine
                            + string.Join(Environment.NewLine + Environment.NewLine, replies.Select(r => $"{r.User?.DisplayableName} : {r.Text}"));
                    }
                }
                catch (Exception ex)
                {
                    // If loading replies fails, the failure is logged and the comment shows alone.
                    ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidMessageService), nameof(DisplayCommentWithRepliesAsync));
                }
            }

            // OK and a plain close give false. Only the reply button gives true.
            var reply = await ShowDialogAsync(false, (activity, tcs) => new AlertDialog.Builder(activity)
                .SetTitle(comment.User?.DisplayableName)
                .SetMessage(message)
                .SetPositiveButton(Translations.Frame_Code_OkButton, (_, __) => tcs.TrySetResult(false))
                .SetNeutralButton(Translations.ShowDetails_ReplyComment_ButtonText, (_, __) => tcs.TrySetResult(true)));
            if (reply)
            {
                // Opens the reply comment flow, with a caption naming the author.
                await AddACommentReplyAsync(comment.Id, string.Format(Translations.ShowDetails_ReplyComment_ReplyingToFormat, comment.User?.DisplayableName));
            }
        }

        public void DisplayPersonDetails(CastToDisplay castToDisplay)
        {
            // Navigates to the person page rather than opening a dialog.
            ServiceLocatorMirovia.NavigationService.NavigateToPeoplePage(castToDisplay);
        }

        #endregion

        #region Links, mails and sharing

        public Task OpenContactMeMailAsync()
        {
            SendMail(Translations.RateMe_Code_MailSubjectFormat, string.Empty, nameof(OpenContactMeMailAsync));
            // The intent is started synchronously, so the task is already complete.
            return Task.CompletedTask;
        }

        public Task SendTokenToDevByMail(string access_token)
        {
            SendMail(Translations.Settings_Various_SendTokenToDev, access_token, nameof(SendTokenToDevByMail));
            return Task.CompletedTask;
        }

        private static void SendMail(string subject, string body, string action)
        {
            // Subject and body are percent-escaped for the mailto URI. The body gets two line
            // breaks and "v" plus the version, so an empty body with version 1.5.0 becomes two
            // newlines then "v1.5.0".
            var uri = $"mailto:{ContactMail}?subject={System.Uri.EscapeDataString(subject ?? string.Empty)}&body={System.Uri.EscapeDataString($"{body}{Environment.NewLine}{Environment.NewLine}v{AppVersion}")}";
            StartActivitySafe(new Intent(Intent.ActionView, Uri.Parse(uri)), action);
        }

        public Task ShareLinkAsync(string textToShare, string url)
        {
            var sharingIntent = new Intent(Intent.ActionSend);
            sharingIntent.SetType("text/plain");
            // The url, when given, follows the text after one space.
            sharingIntent.PutExtra(Intent.ExtraText, string.IsNullOrEmpty(url) ? textToShare : $"{textToShare} {url}");
            // The chooser lets the user pick the app. Its title is the share label.
            StartActivitySafe(Intent.CreateChooser(sharingIntent, Translations.Global_Share_Label), nameof(ShareLinkAsync));
            return Task.CompletedTask;
        }

        public void OpenFacebookPage()
        {
            OpenUrl(FacebookPageUrl, nameof(OpenFacebookPage));
        }

        public void OpenPaypalDonationPage()
        {
            OpenUrl(PaypalDonationUrl, nameof(OpenPaypalDonationPage));
        }

        /// <summary>
        /// The search page of the country chosen in the settings.
        /// </summary>
        public Task OpenJustWatchAsync(string title)
        {
            var country = LocalSettingsService.Instance.JustwatchSelectedCountry;
            // The saved country selects its search path word (Item2 of its mapping). An unknown or
            // null country falls back to "search".
            var searchWord = JustWatchConstants.Mappings.TryGetValue(country ?? string.Empty, out var mapping) ? mapping.Item2 : "search";
            // The title is escaped into the q parameter. A null title searches for nothing.
            OpenUrl($"https://www.justwatch.com/{country}/{searchWord}?q={System.Uri.EscapeDataString(title ?? string.Empty)}", nameof(OpenJustWatchAsync));
            return Task.CompletedTask;
        }

        #endregion

        #region Ratings

        /// <summary>
        /// 0 when closed without a rating.
        /// </summary>
        private static async Task<int> AskForRatingAsync(string title)
        {
            // Values run from 10 down to 1, so the top item is the highest rating.
            var ratings = Enumerable.Range(1, 10).Reverse().ToArray();
            // Labels come from the rating helper, one per value, in the same order.
            var labels = ratings.Select(r => StringHelpers.GetTextForRatingValue(r)).ToArray();
            var choice = await ShowDialogAsync<string>(null, (activity, tcs) => new AlertDialog.Builder(activity)
                .SetTitle(title)
                .SetItems(labels, (_, e) => tcs.TrySetResult(labels.ElementAtOrDefault(e.Which))));
            var index = Array.IndexOf(labels, choice);
            // The tapped label is mapped back to its value, so the first item gives 10. A dismiss
            // gives null, -1 and then 0.
            return index < 0 ? 0 : ratings[index];
        }

        private async Task<float> RateAsync(string title, string action, Func<int, Task> rate)
        {
            var rating = await AskForRatingAsync(title);
            // 0 means no choice was made: nothing is sent and no toast is shown.
            if (rating <= 0)
            {
                return 0;
            }

            try
            {
                // The rating is sent through the given delegate. The toast follows only if that
                // succeeds.
                await rate(rating);
                await DisplayToastAsync(Translations.Global_ItsDone);
                // On success the caller gets the rating as a float, so it can show it at once.
                return rating;
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidMessageService), action);
                await DisplayErrorToastAsync(ex);
                // A failed send is logged, shown as an error toast and reported as 0, the same as
                // no rating.
                return 0;
            }
        }

        public Task<float> DisplayRateShowAsync(string showId, string title)
        {
            return RateAsync(string.Format(Translations.RateAShow_Title_Text, title), nameof(DisplayRateShowAsync), r => RatingManagementService.Instance.RateAShowAsync(showId, r));
        }

        public Task<float> DisplayRateSeasonAsync(string showId, int season, string seasonId, string title)
        {
            return RateAsync(string.Format(Translations.RateASeason_Title_Text, title), nameof(DisplayRateSeasonAsync), r => RatingManagementService.Instance.RateASeasonAsync(showId, season, seasonId, r));
        }

        public Task<float> DisplayRateMovieAsync(string id, string title)
        {
            return RateAsync(string.Format(Translations.RateAMovie_Title_Text, title), nameof(DisplayRateMovieAsync), r => RatingManagementService.Instance.RateAMovieAsync(id, r));
        }

        public Task DisplayRateAnEpisodeAsync(EpisodeWithShowInfo episodeWithShowInfo)
        {
            // Without an episode id nothing is asked.
            var episodeId = episodeWithShowInfo?.Episode?.Id;
            if (string.IsNullOrEmpty(episodeId))
            {
                return Task.CompletedTask;
            }

            var title = string.Format(Translations.RateAnEpisode_Title_Text, $"{episodeWithShowInfo.ShowInfo?.Title} - {episodeWithShowInfo.EpisodeTitle}");
            return RateAsync(title, nameof(DisplayRateAnEpisodeAsync), r => RatingManagementService.Instance.RateAnEpisodeAsync(episodeId, r));
        }

        #endregion

        #region Check-ins

        public Task DisplayCheckinEpisodeAsync(EpisodeViewModel episodeVm)
        {
            return CheckinAsync($"{episodeVm?.ParentVm?.ShowInfo?.Title} - {episodeVm?.DisplayableEpisodeNumber}", () => new CheckinEpisodeViewModel(episodeVm));
        }

        public Task DisplayCheckinMovieAsync(MovieInfo movieInfo)
        {
            return CheckinAsync(movieInfo?.Title, () => new CheckinMovieViewModel(movieInfo));
        }

        /// <summary>
        /// The text to share (from the user's trakt template) and the networks to share to; when
        /// something is watched already, what it is and a button to cancel that check-in. Shown
        /// again after a cancel, or when the check-in met the active one.
        /// </summary>
        private async Task CheckinAsync(string title, Func<ICheckinViewModel> createViewModel)
        {
            // Refreshes the active check-in first, so the view model knows whether something is
            // already being watched.
            await CheckinManager.Instance.RetrieveAndSetActiveCheckinAsync();
            var viewModel = createViewModel();
            // Waits for initialisation, so the text to share and the networks exist before the
            // view is built.
            await viewModel.WaitInitEndAsync();
            while (true)
            {
                // Three answers: true checks in, false cancels the current check-in, and null
                // (Cancel or close) ends the flow.
                var checkin = await ShowDialogAsync<bool?>(null, (activity, tcs) =>
                {
                    var view = activity.LayoutInflater.Inflate(Resource.Layout.message_text_input, null);
                    var watching = view.FindViewById<TextView>(Resource.Id.messageService_subtitle);
                    var current = viewModel.CurrentChecking;
                    // The current item is the movie title when there is one, otherwise "show -
                    // episode".
                    watching.Text = string.Join(Environment.NewLine, Translations.CheckinEpisodeView_YouAreAlreadyWatchingSomething_Text,
                        $"{Translations.CheckinEpisodeView_YouAreAWatchingSomething_Text} {current?.movie?.title ?? $"{current?.show?.title} - {current?.episode?.title}"}",
                        Translations.CheckinEpisodeView_CancelCurrentCheckinQuestion_Text);
                    // The already-watching block shows only when something is being watched.
                    watching.Visibility = viewModel.IsAlreadyWatchingSomething ? ViewStates.Visible : ViewStates.Gone;
                    view.FindViewById<View>(Resource.Id.messageService_spoilerCheckBox).Visibility = ViewStates.Gone;
                    var input = view.FindViewById<EditText>(Resource.Id.messageService_textInput);
                    input.Text = viewModel.TextToShare;
                    input.Hint = Translations.CheckinEpisodeView_PlaceholderText;
                    foreach (var network in viewModel.AvailableSocialNetworks)
                    {
                        // Each box starts from the network's flag, and every change writes
                        // straight back to it, so choices persist across loop passes.
                        var box = new CheckBox(activity) { Id = Resource.Id.messageService_checkinNetwork, Text = network.Label, Checked = network.IsChecked };
                        box.CheckedChange += (_, e) => network.IsChecked = e.IsChecked;
                        ((ViewGroup)view).AddView(box);
                    }

                    var builder = new AlertDialog.Builder(activity)
                        .SetTitle(title)
                        .SetView(view)
                        .SetPositiveButton(Translations.CheckinEpisodeView_CheckinAction_Content, (_, __) =>
                        {
                            // The edited text reaches the view model only through the check-in
                            // button.
                            viewModel.TextToShare = input.Text;
                            tcs.TrySetResult(true);
                        })
                        .SetNegativeButton(Translations.CheckinEpisodeView_CancelAction_Content, (_, __) => tcs.TrySetResult(null));
                    // The cancel-current button exists only while something is being watched.
                    return viewModel.IsAlreadyWatchingSomething
                        ? builder.SetNeutralButton(Translations.CheckinEpisodeView_CancelQuestionSmall_Text, (_, __) => tcs.TrySetResult(false))
                        : builder;
                });

                if (checkin == null)
                {
                    return;
                }

                if (checkin == false)
                {
                    // After a cancel the loop shows the dialog again, this time without the
                    // already-watching block if the cancel cleared it.
                    await viewModel.TryCancelCheckinAsync();
                }
                else if (await viewModel.TryCheckinAsync())
                {
                    await DisplayToastAsync(Translations.Global_ItsDone);
                    return;
                }
                else if (!viewModel.IsAlreadyWatchingSomething)
                {
                    return;
                }
            }
        }

        #endregion

        #region Comments and lists

        /// <summary>
        /// The comment text and its spoiler flag; null when cancelled. Trakt wants at least five
        /// words, so a shorter text is asked again.
        /// </summary>
        private static async Task<Tuple<string, bool>> AskForCommentAsync(string title, string caption)
        {
            while (true)
            {
                // Each pass builds a fresh dialog, so text typed before a rejection is not kept.
                var answer = await ShowDialogAsync<Tuple<string, bool>>(null, (activity, tcs) =>
                {
                    var view = activity.LayoutInflater.Inflate(Resource.Layout.message_text_input, null);
                    view.FindViewById<TextView>(Resource.Id.messageService_subtitle).Text = caption;
                    var input = view.FindViewById<EditText>(Resource.Id.messageService_textInput);
                    input.Hint = Translations.ShowDetails_AppBar_AddComment_Placeholder;
                    var spoiler = view.FindViewById<CheckBox>(Resource.Id.messageService_spoilerCheckBox);
                    spoiler.Text = Translations.ShowDetails_AppBar_AddComment_SpoilerAlert;
                    return new AlertDialog.Builder(activity)
                        .SetTitle(title)
                        .SetView(view)
                        .SetPositiveButton(Translations.ShowDetails_AppBar_AddComment_SubmitComment, (_, __) => tcs.TrySetResult(Tuple.Create(input.Text ?? string.Empty, spoiler.Checked)))
                        .SetNegativeButton(Translations.Global_Cancel, (_, __) => tcs.TrySetResult(null));
                });

                if (answer == null)
                {
                    return null;
                }

                // Words are counted by splitting on spaces, newlines and tabs and dropping empty
                // pieces. "nice  show\nreally" counts 3 words, so it is rejected.
                if (answer.Item1.Split(new[] { ' ', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries).Length >= 5)
                {
                    return answer;
                }

                // Waits for the rule message to close before asking again.
                await ShowMessageAsync(title, Translations.AddComment_AtLeast5Words);
            }
        }

        private async Task PostCommentAsync(string title, string caption, Func<string, bool, Task> post, string action)
        {
            // null means Cancel or close, and nothing is posted.
            var comment = await AskForCommentAsync(title, caption);
            if (comment == null)
            {
                return;
            }

            try
            {
                // Item1 is the text and Item2 is the spoiler flag, passed through unchanged.
                await post(comment.Item1, comment.Item2);
                await DisplayToastAsync(Translations.Global_ItsDone);
            }
            catch (Exception ex)
            {
                // A failed post is logged under the caller's action name and shown as an error
                // toast. The typed text is lost.
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidMessageService), action);
                await DisplayErrorToastAsync(ex);
            }
        }

        public Task AddACommentAsync(ShowInfo showInfo)
        {
            // The show title is the caption. A null show still opens the dialog and sends a null
            // id.
            return PostCommentAsync(Translations.ShowDetails_AppBar_AddComment_Label, showInfo?.Title,
                (text, isSpoiler) => new AddCommentToShowQuery(showInfo?.Id, text, isSpoiler).ExecuteAsync(), nameof(AddACommentAsync) + ":Show");
        }

        public Task AddACommentAsync(MovieInfo movieInfo)
        {
            return PostCommentAsync(Translations.ShowDetails_AppBar_AddComment_Label, movieInfo?.Title,
                (text, isSpoiler) => new AddCommentToMovieQuery(movieInfo?.Id, text, isSpoiler).ExecuteAsync(), nameof(AddACommentAsync) + ":Movie");
        }

        public Task AddACommentReplyAsync(string commentId, string caption)
        {
            // Without a comment id no dialog is shown.
            if (string.IsNullOrEmpty(commentId))
            {
                return Task.CompletedTask;
            }

            return PostCommentAsync(Translations.ShowDetails_ReplyComment_ButtonText, caption,
                (text, isSpoiler) => new AddCommentReplyQuery(commentId, text, isSpoiler).ExecuteAsync(), nameof(AddACommentReplyAsync));
        }

        /// <summary>
        /// Creates a list, or renames the given one; the name is mandatory.
        /// </summary>
        public async Task DisplayListCreationViewAsync(UserListViewModel item)
        {
            var userList = item?.UserList;
            var answer = await ShowDialogAsync<Tuple<string, string>>(null, (activity, tcs) =>
            {
                var view = activity.LayoutInflater.Inflate(Resource.Layout.message_list_creation, null);
                var name = view.FindViewById<EditText>(Resource.Id.messageService_listName);
                var description = view.FindViewById<EditText>(Resource.Id.messageService_listDescription);
                // Editing prefills the current name and description. Creating starts empty.
                name.Text = userList?.Name;
                description.Text = userList?.Description;
                description.Hint = Translations.List_DescriptionField_PlaceholderText;
                return new AlertDialog.Builder(activity)
                    .SetTitle(userList == null ? Translations.Show_List_CreateAList_Text : userList.Name)
                    .SetView(view)
                    .SetPositiveButton(Translations.Global_Validate, (_, __) => tcs.TrySetResult(Tuple.Create(name.Text, description.Text)))
                    .SetNegativeButton(Translations.Global_Cancel, (_, __) => tcs.TrySetResult(null));
            });

            if (answer == null)
            {
                return;
            }

            // A blank or whitespace name stops here with a toast, so no query runs.
            if (string.IsNullOrWhiteSpace(answer.Item1))
            {
                await DisplayToastAsync(Translations.ListCreation_NameMandatoryToast);
                return;
            }

            try
            {
                if (userList == null)
                {
                    // The name is trimmed and the description is sent as typed.
                    await new CreateAListQuery(answer.Item1.Trim(), answer.Item2).ExecuteAsync();
                }
                else
                {
                    // Editing keeps the list's id and sends the new values.
                    await new UpdateAListQuery(userList.Id, answer.Item1.Trim(), answer.Item2).ExecuteAsync();
                }

                // Raised only after success, so list views reload the changed data.
                Mediator.RaiseUserListsNeedRefresh();
                await DisplayToastAsync(Translations.Global_ItsDone);
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidMessageService), nameof(DisplayListCreationViewAsync));
                await DisplayErrorToastAsync(ex);
            }
        }

        #endregion

        #region Popups

        /// <summary>
        /// The episode card (EpisodeDetails_RecyclerAdapter: the card, then the comments) over the
        /// whole screen.
        /// </summary>
        public void DisplayEpisodeDetails(EpisodeWithShowInfo episodeWithShowInfo, DateTime? watchedAt)
        {
            // Both the episode and its show are needed by the adapter, and without either nothing
            // shows.
            if (episodeWithShowInfo?.Episode == null || episodeWithShowInfo.ShowInfo == null)
            {
                return;
            }

            RunOnMainThread(() =>
            {
                try
                {
                    var activity = CurrentActivity;
                    if (activity == null)
                    {
                        return;
                    }

                    var view = activity.LayoutInflater.Inflate(Resource.Layout.message_episode_details, null);
                    var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.messageService_episodeDetailsRecyclerView);
                    recyclerView.SetLayoutManager(new LinearLayoutManager(activity));
                    // The adapter gets the episode and its watch date, and does the rest of the
                    // filling.
                    recyclerView.SetAdapter(new EpisodeDetails_RecyclerAdapter(episodeWithShowInfo, watchedAt));
                    // Tracked as the current popup, so the back key closes it.
                    ShowPopupWindow(view);
                }
                catch (Exception ex)
                {
                    // A build failure is logged and no popup appears.
                    ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidMessageService), nameof(DisplayEpisodeDetails));
                }
            });
        }

        /// <summary>
        /// True when a popup was open and the back key closed it.
        /// </summary>
        public bool HandleBackKey()
        {
            // Reads the tracked popup once. The intermediate screen is not tracked here.
            var popupWindow = _displayedPopupWindow;
            // Covers both no popup and one already closed.
            if (popupWindow?.IsShowing != true)
            {
                return false;
            }

            // Dismissing runs its DismissEvent, which clears the field and calls onDismiss.
            popupWindow.Dismiss();
            return true;
        }

        public void HandleBackKey(PopupWindow popupWindow)
        {
            // Closes a popup the caller holds itself, such as the intermediate screen, and ignores
            // null or hidden ones.
            if (popupWindow?.IsShowing == true)
            {
                popupWindow.Dismiss();
            }
        }

        /// <summary>
        /// Shown while an episode swiped on the home list is set as seen, for the users who see ads;
        /// the caller closes it with HandleBackKey(popupWindow).
        /// </summary>
        public PopupWindow DisplaySetAsSeenEpisodeIntermedialScreen()
        {
            // Unlike the other popups, this one is built on the calling thread, with no
            // RunOnMainThread.
            var activity = CurrentActivity;
            if (activity == null)
            {
                return null;
            }

            var view = activity.LayoutInflater.Inflate(Resource.Layout.message_intermedial_screen, null);
            view.FindViewById<TextView>(Resource.Id.messageService_intermedialText).Text = $"{Translations.Global_DoingTheOperation}{Environment.NewLine}{Translations.Global_AnAdWillBeDisplayed}";
            // Not focusable and not stored in _displayedPopupWindow, so HandleBackKey() leaves it
            // open. Only the returned reference can close it.
            var popupWindow = new PopupWindow(view, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent, false);
            popupWindow.ShowAtLocation(activity.Window.DecorView, GravityFlags.Center, 0, 0);
            return popupWindow;
        }

        public void DisplayImageFullScreen(string imageUrl)
        {
            // An empty url shows nothing.
            if (string.IsNullOrEmpty(imageUrl))
            {
                return;
            }

            RunOnMainThread(() =>
            {
                var activity = CurrentActivity;
                if (activity == null)
                {
                    return;
                }

                var view = activity.LayoutInflater.Inflate(Resource.Layout.message_image_fullscreen, null);
                var image = view.FindViewById<ImageView>(Resource.Id.messageService_fullScreenImage);
                // The wide placeholder shows while Picasso loads the image.
                Picasso.Get().Load(imageUrl).Placeholder(ThemeHelper.WidePlaceholder).Into(image);
                // Tapping the image closes the popup, the same as the back key.
                image.Click += (_, __) => HandleBackKey();
                ShowPopupWindow(view);
            });
        }

        public Task DisplayShowQuickPeekAsync(ShowSuggestion suggestion, Action onClosed)
        {
            var showInfo = suggestion?.ShowInfo;
            if (showInfo == null)
            {
                // onClosed still runs, so caller cleanup happens even when nothing is shown.
                onClosed?.Invoke();
                return Task.CompletedTask;
            }

            // The wide image is preferred, with the normal one as fallback. Opening the page
            // passes the known info, so it can show before loading.
            return DisplayQuickPeekAsync(suggestion.TitleToDisplay, suggestion.OverviewToDisplay, suggestion.WideImageUrlManager ?? suggestion.ImageUrlManager,
                () => ServiceLocatorMirovia.NavigationService.NavigateToShowPage(showInfo.Id, showInfo.Title, overview: showInfo.Overview, year: showInfo.Year),
                onClosed);
        }

        public Task DisplayMovieQuickPeekAsync(MovieSuggestion suggestion, Action onClosed)
        {
            var movieInfo = suggestion?.MovieInfo;
            if (movieInfo == null)
            {
                onClosed?.Invoke();
                return Task.CompletedTask;
            }

            return DisplayQuickPeekAsync(suggestion.TitleToDisplay, suggestion.OverviewToDisplay, suggestion.WideImageUrlManager ?? suggestion.ImageUrlManager,
                () => ServiceLocatorMirovia.NavigationService.NavigateToMoviePage(movieInfo.Id, movieInfo.Title, movieInfo.Overview, movieInfo.Year),
                onClosed);
        }

        /// <summary>
        /// Title, overview and image of a suggestion, with a button to its page; ends when closed.
        /// </summary>
        private Task DisplayQuickPeekAsync(string title, string overview, ImageUrlManager imageUrlManager, Action openPage, Action onClosed)
        {
            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            RunOnMainThread(() =>
            {
                try
                {
                    var activity = CurrentActivity;
                    if (activity == null)
                    {
                        // With no activity, the caller is released at once with false.
                        onClosed?.Invoke();
                        tcs.TrySetResult(false);
                        return;
                    }

                    var view = activity.LayoutInflater.Inflate(Resource.Layout.message_quick_peek, null);
                    view.FindViewById<TextView>(Resource.Id.messageService_quickPeekTitle).Text = title;
                    view.FindViewById<TextView>(Resource.Id.messageService_quickPeekOverview).Text = overview;
                    var image = view.FindViewById<ImageView>(Resource.Id.messageService_quickPeekImage);
                    // The image loads in the background, so the popup appears before the url is
                    // known.
                    LoadQuickPeekImageAsync(imageUrlManager, image).FireAndForgetSafeAsync();

                    var openButton = view.FindViewById<Button>(Resource.Id.messageService_quickPeekOpenButton);
                    openButton.Text = Translations.Global_openingPage;
                    openButton.Click += (_, __) =>
                    {
                        // Closes first. The dismiss runs onClosed and ends the task, then the page
                        // opens.
                        HandleBackKey();
                        openPage();
                    };
                    var closeButton = view.FindViewById<Button>(Resource.Id.messageService_quickPeekCloseButton);
                    closeButton.Text = Translations.Global_Cancel;
                    closeButton.Click += (_, __) => HandleBackKey();

                    // The task completes only when this popup is dismissed, by a button, the back
                    // key, or a newer popup replacing it.
                    ShowPopupWindow(view, () =>
                    {
                        onClosed?.Invoke();
                        tcs.TrySetResult(true);
                    });
                }
                catch (Exception ex)
                {
                    ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidMessageService), nameof(DisplayQuickPeekAsync));
                    onClosed?.Invoke();
                    // After a failure the caller is still released and onClosed still runs.
                    tcs.TrySetResult(false);
                }
            });
            return tcs.Task;
        }

        private static async Task LoadQuickPeekImageAsync(ImageUrlManager imageUrlManager, ImageView image)
        {
            // The placeholder appears first, so an image that never loads still leaves something
            // visible.
            Picasso.Get().Load(ThemeHelper.WidePlaceholder).Into(image);
            if (imageUrlManager == null)
            {
                return;
            }

            // Uses the final url if it is already known. Otherwise it waits for the manager to
            // produce one.
            var url = imageUrlManager.FinalImageUrl ?? await imageUrlManager.WaitFinalUrlAsync();
            if (!string.IsNullOrEmpty(url))
            {
                // Posted back to the main thread, since Picasso's Into must be called there and
                // the wait may resume elsewhere.
                RunOnMainThread(() => Picasso.Get().Load(url).Placeholder(ThemeHelper.WidePlaceholder).Into(image));
            }
        }

        #endregion
    }
}
