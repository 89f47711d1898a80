/*
 * Switches a media item's personal recommendation flag through one shared instance and tells
 * listeners at once. The Added or Removed event is raised before the query runs, and the opposite
 * event is raised if the query fails. Listeners can therefore show the change immediately and undo
 * it on error.
 */
using System;

using System.Threading.Tasks;
using MIROVIA.Domain;
using MIROVIA.DataAccess;
using MIROVIA.Helpers.IOC;
using MIROVIA.Common;

using MIROVIA.Domain.Enums;

namespace MIROVIA.Core.DataManagement
{
    public class PersonalRecommendationsManagementService
    {
        private PersonalRecommendationsManagementService()
        {
        }
        public static PersonalRecommendationsManagementService Instance { get; } = new PersonalRecommendationsManagementService();

        public event EventHandler<string> PersonalRecommendationAdded;

        public event EventHandler<string> PersonalRecommendationRemoved;

        private void RaisePersonalRecommendationAdded(string id)
        {
            PersonalRecommendationAdded?.Invoke(null, id);
        }

        private void RaisePersonalRecommendationRemoved(string id)
        {
            PersonalRecommendationRemoved?.Invoke(null, id);
        }


        /// <summary>
        /// Static, so calls are serialized across all callers, and the events are raised in call
        /// order.
        /// </summary>
        private static readonly AsyncHelpers.AsyncLock _TogglePersonalRecommendationAsyncAsyncLock = new AsyncHelpers.AsyncLock();

        public async Task SetPersonalRecommendationAsync(string id, MediaItemType mediaItemType, bool setAsRecommended)
        {
            using (await _TogglePersonalRecommendationAsyncAsyncLock.LockAsync())
            {
                // Raised before the query and directly on the caller's thread, unlike the movie
                // events, which go through the main-thread dispatcher.
                if (setAsRecommended)
                    RaisePersonalRecommendationAdded(id);
                else
                    RaisePersonalRecommendationRemoved(id);
                try
                {
                    await new TogglePersonalRecommendationQuery(id, setAsRecommended, mediaItemType).ExecuteAsync();
                    // The lists page shows their count: it loads again.
                    Mediator.RaiseUserListsNeedRefresh();
                    ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.Global_ItsDone, isLonger: false).FireAndForgetSafeAsync();
                }
                catch (Exception e)
                {
                    // Reverts the early event. The failure is not rethrown, so the caller's task
                    // completes the same way as on success.
                    if (setAsRecommended)
                        RaisePersonalRecommendationRemoved(id);
                    else
                        RaisePersonalRecommendationAdded(id);
                    ErrorManagementService.RecordExceptionForAnalytic(e, nameof(PersonalRecommendationsManagementService), "TogglePersonalRecommendationAsync");
                    ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e).FireAndForgetSafeAsync();
                }
            }
        }
    }
}
