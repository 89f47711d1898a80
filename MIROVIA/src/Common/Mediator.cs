/*
 * Broadcasts app-wide refresh and change notifications through static events. Code that changes
 * data calls a Raise method, and every subscribed view model reacts. Each event is raised with a
 * null sender. Because the events are static, they keep every subscriber alive until it
 * unsubscribes.
 */
using System;
using MIROVIA.Core.ViewModels;

namespace MIROVIA.Common
{
    public static class Mediator
    {
        public static event EventHandler UserListsNeedRefresh;
        public static event EventHandler StatsNeedRefresh;
        public static event EventHandler ShowsNeedRefresh;
        public static event EventHandler EpisodeListNeedRefresh;
        /// <summary>
        /// The string payload is the id of the item that was rated.
        /// </summary>
        public static event EventHandler<string> MediaElementRated;
        public static event EventHandler<string> ShowHidedFromRecommendations;
        public static event EventHandler<string> MovieSuggestionRemoved;

        public static void RaiseStatsNeedRefresh()
        {
            // The null-conditional call makes raising with no subscribers a no-op.
            StatsNeedRefresh?.Invoke(null, EventArgs.Empty);
        }
        public static void RaiseShowsNeedRefresh()
        {
            ShowsNeedRefresh?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Internal, so only code in this assembly can announce that a show was hidden from
        /// recommendations.
        /// </summary>
        internal static void RaiseShowHidedFromRecommendations(string showId)
        {
            ShowHidedFromRecommendations?.Invoke(null, showId);
        }

        public static void RaiseUserListsNeedRefresh()
        {
            UserListsNeedRefresh?.Invoke(null, EventArgs.Empty);
        }
        public static void RaiseEpisodeListNeedRefresh()
        {
            EpisodeListNeedRefresh?.Invoke(null, EventArgs.Empty);
        }
        public static void RaiseMediaItemRated(string elementId)
        {
            MediaElementRated?.Invoke(null, elementId);
        }

        public static void RaiseMovieSuggestionRemoved(string elementId)
        {
            MovieSuggestionRemoved?.Invoke(null, elementId);
        }


    }
}
