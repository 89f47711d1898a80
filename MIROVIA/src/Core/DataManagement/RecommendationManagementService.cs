/*
 * Hides shows and movies from recommendations by sending HideRecommendationQuery requests, after
 * first announcing each removal through Mediator. A static list, shared by both paths, records
 * show ids that are being excluded or already were. ExcludeFromRecommendationsAsync adds ids to it
 * before sending, and the show overload of HideAsync skips its request for any id found there.
 * Failures in HideAsync are recorded for analytics and can optionally be shown as a toast instead
 * of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.DataAccess.Recommandations;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;

namespace MIROVIA.Core.DataManagement
{
    public static class RecommendationManagementService
    {
        
        /// <summary>
        /// Used to remove the item as a recommendation 
        /// </summary>
        internal static async Task HideAsync(MovieInfo movieInfo, bool withFeedbackDisplay = true)
        {
            try
            {
                // Mediator is notified before the request, so the removal is announced even when
                // the query then fails; the catch does not undo it.
                Mediator.RaiseMovieSuggestionRemoved(movieInfo.Id);
                
                await new HideRecommendationQuery(movieInfo.Id, MediaItemType.Movie).ExecuteAsync();
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, "RecommendationManagementService::Movie", "SuggestionsRemovedAsync");
                
                if (withFeedbackDisplay)
                {
                    ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex, Translations.MovieInfo_ErrorWhenHidingRecommendation).FireAndForgetSafeAsync();
                }
            }
        }

        internal static async Task HideAsync(ShowInfo showInfo, bool withFeedbackDisplay = true)
        {
            try
            {
                Mediator.RaiseShowHidedFromRecommendations(showInfo.Id);
                
                bool isExcludedFromRecommendation;
                lock (_recentyRemovedRecommendations)
                {
                    isExcludedFromRecommendation = _recentyRemovedRecommendations.Contains(showInfo.Id);
                }
                
                // An id in the list is already handled by the background exclusion loop. Only the
                // mediator event is raised here, and no second request is sent.
                if (!isExcludedFromRecommendation)
                {
                    await new HideRecommendationQuery(showInfo.Id, MediaItemType.Show).ExecuteAsync();
                }
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, "RecommendationManagementService::Movie", "SuggestionsRemovedAsync");
                
                if (withFeedbackDisplay)
                {
                    ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex, Translations.MovieInfo_ErrorWhenHidingRecommendation).FireAndForgetSafeAsync();
                }
            }
        }

        /// <summary>
        /// Every access locks on the list itself, because the exclusion loop runs on a pool thread
        /// while HideAsync may run elsewhere. Entries are removed only when their request fails, so
        /// ids that succeed stay for the life of the process.
        /// </summary>
        private static readonly List<string> _recentyRemovedRecommendations = new List<string>();

        internal static Task ExcludeFromRecommendationsAsync(List<string> toRemove)
        {
            // Null or empty input returns an already completed task without starting any work.
            if (toRemove == null || !toRemove.Any())
            {
                return Task.CompletedTask;
            }

            return Task.Run(async () =>
            {
                try
                {
                    ServiceLocatorMirovia.AnalyticsService.SendAction("auto-action", "ExcludeAlreadyInCollectionFromRecommendationsForeverAsync");
                }
                catch (Exception)
                {
                    // ignored
                }

                // Example: for ["a","b","a"], the loop hides a, waits 3 s, hides b, waits 3 s,
                // then skips the repeated a through continue with no delay, about 6 s in all.
                foreach (string showId in toRemove)
                {
                    lock (_recentyRemovedRecommendations)
                    {
                        if ( _recentyRemovedRecommendations.Contains( showId))
                        {
                            continue;
                        }
                    }
                    
                    // The id is added before the await, so a concurrent HideAsync for the same
                    // show sees it and skips its own request.
                    lock (_recentyRemovedRecommendations)
                    {
                        _recentyRemovedRecommendations.Add(showId);
                    }
                    
                    try
                    {
                        await new HideRecommendationQuery(showId, MediaItemType.Show).ExecuteAsync().ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        ex.WriteLineIfDebuggerAttached();
                        
                        ErrorManagementService.RecordExceptionForAnalytic(ex, "HomeViewModel", "ExcludeAlreadyInCollectionFromRecommendationsForeverAsync");
                        
                        // Removing the id on failure lets a later call retry it, and the loop
                        // still moves on to the next id.
                        lock (_recentyRemovedRecommendations)
                        {
                            if ( _recentyRemovedRecommendations.Contains( showId))
                            {
                                _recentyRemovedRecommendations.Remove(showId);
                            }
                        }
                    }
                    
                    // Spaces successive requests 3000 ms apart, including after a failed one.
                    await Task.Delay(3000).ConfigureAwait(false);
                }
            });
        }
    }
}
