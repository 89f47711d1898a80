/*
 * End-to-end tests of the recommendation card stack, driven through a Phone connected to the
 * shared ServicesFixture. The setup helper signs in and clears every hide in the "recommendations"
 * section. It then removes shows 1001 and 1005 from history, watchlist and collection through the
 * fixture, so they qualify as recommendations, and opens the screen once a top card shows. Each
 * test swipes or toggles on the phone and then checks the fixture's server-side lists (watchlist,
 * collection, hidden) alongside the cards still shown. Shared state is reset before use and, where
 * a setting changes, restored in a finally block.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using MIROVIA.Device;
using MIROVIA.Droid.UI.Views.Recommendations;
using Xunit;

namespace MIROVIA.Tests
{
    /// <summary>The personal recommendations (a stack of cards swiped by the user), driven through the phone.</summary>
    [Collection("services")]
    public class RecommendationJobsTests
    {
        /// <summary>
        /// Shared by the "services" collection, so the hides and lists these tests change stay
        /// visible to later tests.
        /// </summary>
        private readonly ServicesFixture _services;

        public RecommendationJobsTests(ServicesFixture services)
        {
            _services = services;
        }

        /// <summary>The title on the top card, the one the user sees first; null while no show card is shown.</summary>
        private static string TopCardTitle(Phone phone)
        {
            // Regex.Match returns the first match, which is the top card as long as the top card
            // comes first in the screen description.
            var match = Regex.Match(phone.DescribeScreen(), "#ShowSearch_Title \"([^\"]*)\"");
            return match.Success ? match.Groups[1].Value : null;
        }

        /// <summary>
        /// Single throws unless exactly one catalogue show has this title, so a duplicate or
        /// unknown title fails the test at this point.
        /// </summary>
        private long CatalogueShowId(string title) => _services.State.Catalogue.Shows.Single(s => s.Title == title).Id;

        private async Task<Phone> OpenRecommendationsAsync()
        {
            await _services.SignInAsync();
            // Two shows the user has neither watched, kept nor dismissed, whatever earlier tests did with them.
            _services.State.Me.Hidden.RemoveAll(h => h.Section == "recommendations");
            // The request body names both shows by their trakt ids, and the same body is sent to
            // each of the three remove paths.
            const string twoShows = "{\"shows\":[{\"ids\":{\"trakt\":1001}},{\"ids\":{\"trakt\":1005}}]}";
            foreach (var path in new[] { "history/remove", "watchlist/remove", "collection/remove" })
                await _services.ElsewhereAsync(path, twoShows);
            var phone = new Phone(_services.Address, TextWriter.Null);
            phone.Do("menu home_menu_recommendations");
            // Waits for both the recommendation view and a readable top card, so callers can read
            // the first title right away.
            await ServicesFixture.SettleUntilAsync(phone, () => StandInScreen.TopActivity is RecommendationView && TopCardTitle(phone) != null);
            return phone;
        }

        [Fact]
        public async Task SwipingTheTopCardUpAddsThatShowOnTraktAndShowsTheNextCard()
        {
            var phone = await OpenRecommendationsAsync();
            var first = TopCardTitle(phone);
            var firstId = CatalogueShowId(first);
            var view = (RecommendationView)StandInScreen.TopActivity;
            // The second entry in the view model's data source is the card expected to move to the
            // top after the swipe.
            var second = view.ViewModel.ShowsDatasource[1].ShowInfo.Title;

            phone.Do("swipe RecommendationView_CardStack up");

            // Either the watchlist or the collection is accepted as proof that the show was added.
            await ServicesFixture.SettleUntilAsync(phone, () => _services.State.Me.Watchlist.Concat(_services.State.Me.Collection).Any(l => l.Kind == "show" && l.Id == firstId));
            Assert.Equal(second, TopCardTitle(phone));
            // Matching the quoted title checks that the swiped card is gone from the screen
            // entirely, not just moved off the top.
            Assert.DoesNotContain("\"" + first + "\"", phone.DescribeScreen());
            // An added show must not also be recorded as hidden.
            Assert.DoesNotContain(_services.State.Me.Hidden, h => h.Kind == "show" && h.Id == firstId);
        }

        [Fact]
        public async Task SwipingTheTopCardLeftHidesThatShowOnTraktForGood()
        {
            var phone = await OpenRecommendationsAsync();
            var first = TopCardTitle(phone);
            var firstId = CatalogueShowId(first);
            var view = (RecommendationView)StandInScreen.TopActivity;
            var second = view.ViewModel.ShowsDatasource[1].ShowInfo.Title;

            phone.Do("swipe RecommendationView_CardStack left");

            // A left swipe must record a hide in the "recommendations" section for this show, and
            // must not add it to any list.
            await ServicesFixture.SettleUntilAsync(phone, () => _services.State.Me.Hidden.Any(h => h.Section == "recommendations" && h.Kind == "show" && h.Id == firstId));
            Assert.Equal(second, TopCardTitle(phone));
            Assert.DoesNotContain(_services.State.Me.Watchlist.Concat(_services.State.Me.Collection), l => l.Kind == "show" && l.Id == firstId);

            // Loaded again (switching to movies and back reloads), the hidden show does not come back.
            phone.Do("tap RecommendationView_SwitchMediaTypeButton");
            phone.Do("tap RecommendationView_SwitchMediaTypeButton");
            // Tapping the switch twice goes to movies and back, which reloads the shows. The wait
            // requires loaded, non-empty data that is no longer loading before checking that the
            // hidden show stayed out.
            await ServicesFixture.SettleUntilAsync(phone, () => TopCardTitle(phone) != null && view.ViewModel.ShowsDatasource.Count > 0 && !view.ViewModel.ShowsDatasource.IsLoading);
            Assert.Equal(second, TopCardTitle(phone));
            Assert.DoesNotContain(view.ViewModel.ShowsDatasource, s => s.ShowInfo.Title == first);
        }

        [Fact]
        public async Task WithTheAnimeSettingOnAnAnimeMovieIsLeftOutOfTheStackAndHiddenOnTrakt()
        {
            await _services.SignInAsync();
            // Clears earlier hides so that the only hide checked below comes from this test.
            _services.State.Me.Hidden.RemoveAll(h => h.Section == "recommendations");
            // Fourth Signal, the catalogue's anime, neither watched nor kept.
            foreach (var path in new[] { "history/remove", "watchlist/remove", "collection/remove" })
                await _services.ElsewhereAsync(path, "{\"movies\":[{\"ids\":{\"trakt\":2002}}]}");
            var phone = new Phone(_services.Address, TextWriter.Null);
            try
            {
                phone.Do("menu home_menu_settings");
                // Three left swipes on the settings pager reach the page holding the anime switch.
                for (var page = 0; page < 3; page++)
                    phone.Do("swipe settings_viewPager left");
                phone.Do("tap Settings_Various_RemoveAnimeFromRecommentations_Switch");
                phone.Do("back");

                phone.Do("menu home_menu_recommendations");
                // The switch is tapped so that the movie recommendations load.
                phone.Do("tap RecommendationView_SwitchMediaTypeButton");
                var view = (RecommendationView)StandInScreen.TopActivity;
                // Waits for both a loaded movie list and a recorded hide for movie 2002;
                // MoviesDatasource may be null before it loads, hence the null-safe count.
                await ServicesFixture.SettleUntilAsync(phone, () => view.ViewModel.MoviesDatasource?.Count > 0 && _services.State.Me.Hidden.Any(h => h.Section == "recommendations" && h.Kind == "movie" && h.Id == 2002));
                Assert.DoesNotContain(view.ViewModel.MoviesDatasource, m => m.MovieInfo.Title == "Fourth Signal");
            }
            finally
            {
                // Turns the anime setting off again and clears the hides, so later tests in the
                // shared fixture start without them.
                MIROVIA.Core.Common.LocalSettingsService.Instance.RemoveAnimeFromRecommendations = false;
                _services.State.Me.Hidden.RemoveAll(h => h.Section == "recommendations");
            }
        }
    }
}
