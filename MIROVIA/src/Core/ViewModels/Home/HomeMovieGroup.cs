/*
 * Pairs a label with a movie startup page and persists each group's collapsed flag in preferences
 * keyed by the page name.
 */
using Microsoft.Maui.Storage;
using MIROVIA.Domain.Enums;

namespace MIROVIA.Core.ViewModels.Home {
    public class HomeMovieGroup {
        public HomeMovieGroup(string label, MovieStartupPage movieStartupPage) {
            Label = label;
            MovieStartupPage = movieStartupPage;
        }

        public string Label { get; set; }

        public MovieStartupPage MovieStartupPage { get; set; }

        public bool IsCollapsed {
            // Unsaved groups start collapsed, except collectionAndWatchList, which starts
            // expanded.
            get => Preferences.Default.Get($"IsCollapsed_{MovieStartupPage:G}", MovieStartupPage != MovieStartupPage.collectionAndWatchList, "HomeMovieGroupSettings");
            set => Preferences.Default.Set($"IsCollapsed_{MovieStartupPage:G}", value, "HomeMovieGroupSettings");
        }
    }
}
