/*
 * End-to-end tests of the movie and discovery screens, driven through a Phone connected to the
 * shared ServicesFixture. Each test signs in, sends text commands to the phone ("menu", "tap",
 * "type", "swipe", "back"), then polls with SettleUntilAsync until either the described screen or
 * the fixture's server-side user state (Me.Watchlist, Collection, History) reflects the action.
 * Tests in the "services" collection share one fixture, so a test first resets the lists it
 * depends on, and it restores any setting it changes in a finally block. Expected labels are read
 * from the app's resources, so the assertions follow whatever text those resources give.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using MIROVIA.Core.Common;
using MIROVIA.Device;
using MIROVIA.Droid.UI.Views;
using Xunit;

namespace MIROVIA.Tests
{
    /// <summary>The movie page, movie management, search and discovery jobs, driven through the phone.</summary>
    [Collection("services")]
    public class MovieAndSearchJobsTests
    {
        /// <summary>
        /// The fixture's State is the server-side data the assertions read, and it stays alive
        /// between tests in the collection.
        /// </summary>
        private readonly ServicesFixture _services;

        public MovieAndSearchJobsTests(ServicesFixture services)
        {
            _services = services;
        }

        /// <summary>
        /// Each call starts a fresh phone against the fixture's address. TextWriter.Null discards
        /// the phone's log.
        /// </summary>
        private Phone SwitchOn() => new Phone(_services.Address, TextWriter.Null);

        /// <summary>
        /// Looks the key up in the app's own resource strings, so assertions compare against the
        /// same text the screens show.
        /// </summary>
        private static string Translations(string key) => MIROVIA.i18n.Translations.ResourceManager.GetString(key);

        /// <summary>What the search panel shows: it covers the movie tabs, which the phone still reads below it.</summary>
        private static string SearchPanel(Phone phone) => phone.DescribeScreen().Split("#MoviesListsView_SearchView")[^1];

        /// <summary>The movie's page, opened from the movie search as the user finds it.</summary>
        private async Task<Phone> OpenMoviePageAsync(string search, string title)
        {
            // Signs in before the phone starts, so it opens with a session.
            await _services.SignInAsync();
            var phone = SwitchOn();
            phone.Do("menu home_menu_movies");
            phone.Do("menu MoviesListsView_MenuItems_Search");
            phone.Do("type editText2 " + search);
            await ServicesFixture.SettleUntilAsync(phone, () => SearchPanel(phone).Contains("#show_title \"" + title + "\""));
            // Collects every show title on the screen, in order. Because the search panel comes
            // last in the description, after the movie tabs beneath it, the last occurrence is the
            // one inside the panel.
            var shown = System.Text.RegularExpressions.Regex.Matches(phone.DescribeScreen(), "#show_title \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToList();
            // The tap index counts from one, hence the + 1. For example, a title found at
            // positions 0 and 3 gives LastIndexOf 3, so the command taps show_title#4.
            phone.Do("tap show_title#" + (shown.LastIndexOf(title) + 1));
            // Waits until the movie page is on top, its view model has worked out once whether the
            // movie is managed, and the cast rows are drawn, so the menu items and cast tiles are
            // ready for the caller.
            await ServicesFixture.SettleUntilAsync(phone, () => StandInScreen.TopActivity is MovieDetailsView page && page.ViewModel.IsMovieManagedComputedOnce && phone.DescribeScreen().Contains("#abc_movie_detail_actor_item_realName"));
            return phone;
        }

        [Fact]
        public async Task SearchingMoviesShowsThePopularOnesThenTheFoundOneWhichIsAddedToTheWatchlist()
        {
            await _services.SignInAsync();
            var phone = SwitchOn();
            phone.Do("menu home_menu_movies");

            // An empty search lists the popular movies, not the shows.
            phone.Do("menu MoviesListsView_MenuItems_Search");
            // Glacier Nine is among the popular movies, so its arrival shows the empty-search list
            // has loaded.
            await ServicesFixture.SettleUntilAsync(phone, () => SearchPanel(phone).Contains("Glacier Nine"));
            Assert.Contains(Translations("Home_Code_Popular_Popular"), SearchPanel(phone));
            Assert.DoesNotContain("Copper Orbit", SearchPanel(phone));

            // A search that finds nothing says so.
            phone.Do("type editText2 zzqx");
            // This check reads the whole screen rather than only the search panel.
            await ServicesFixture.SettleUntilAsync(phone, () => phone.DescribeScreen().Contains(Translations("Search_EmptyPlaceholder_Text")));

            phone.Do("type editText2 brass");
            // The popular list disappearing marks the point where the typed search has replaced
            // it.
            await ServicesFixture.SettleUntilAsync(phone, () => !SearchPanel(phone).Contains("Glacier Nine"));
            Assert.Contains("Brass Meridian", SearchPanel(phone));

            // The add button asks where to add the movie; android:text1 taps the first row of that
            // choice, and the next check expects the movie with id 2005 on the watchlist.
            phone.Do("tap AddButton");
            Assert.Contains(Translations("MovieDetails_Add_Where_Title"), phone.DescribeScreen());
            phone.Do("tap android:text1");

            await ServicesFixture.SettleUntilAsync(phone, () => _services.State.Me.Watchlist.Any(l => l.Kind == "movie" && l.Id == 2005));
            // Going back closes the search, and the movie's card should now appear on the user's
            // lists.
            phone.Do("back");
            await ServicesFixture.SettleUntilAsync(phone, () => phone.DescribeScreen().Contains("#listCardTitle \"Brass Meridian\""));

            // Searched again, it is listed among the user's own movies.
            phone.Do("menu MoviesListsView_MenuItems_Search");
            phone.Do("type editText2 meridian");
            // The header count must be exactly one, meaning the movie just added is the only owned
            // match for "meridian".
            await ServicesFixture.SettleUntilAsync(phone, () => SearchPanel(phone).Contains(Translations("Search_GroupHeader_AlreayInYourCollection") + " (1)"));
        }

        [Fact]
        public async Task TheMoviePageShowsItsInfoAndCommentsAndItsMenuCollectsMarksWatchedAndRemovesTheMovie()
        {
            // Opening the page from the search uses the helper, which already waits for the
            // movie's managed state and cast to load.
            var phone = await OpenMoviePageAsync("velvet", "The Velvet Heist of Ormond Street");
            var me = _services.State.Me;
            var screen = phone.DescribeScreen();
            Assert.Contains("Nobody steals a sofa. Until now.", screen);
            Assert.Contains("\"Runtime : \"", screen);
            Assert.Contains("Tomas Brevik", screen);
            Assert.Contains("Silly in the best way", screen);

            // The movie is collected first; the next steps rely on the set-as-watched item
            // becoming visible once it is collected.
            phone.Do("menu MovieDetailsView_MenuItems_AddToCollection");
            await ServicesFixture.SettleUntilAsync(phone, () => me.Collection.Any(l => l.Kind == "movie" && l.Id == 2003));

            // Asked for the date, the user first changes their mind: nothing is marked.
            LocalSettingsService.Instance.Movies_SetAsWatchedAtCurrentDate = false;
            // With the setting off, setting the movie as watched asks for a date. The finally
            // block restores true, because the setting outlives this test.
            try
            {
                // The menu item only becomes visible after the page refreshes, so the test waits
                // for it before using it.
                await ServicesFixture.SettleUntilAsync(phone, () => StandInScreen.GetOptionsMenu(StandInScreen.TopActivity).FindItem(MIROVIA.Droid.Resource.Id.MovieDetailsView_MenuItems_SetAsWatched).IsVisible);
                phone.Do("menu MovieDetailsView_MenuItems_SetAsWatched");
                // android:button2 is the dialog's negative button, so this cancels the first
                // attempt. The count check below then proves that cancelling recorded nothing.
                phone.Do("tap android:button2");
                phone.Do("menu MovieDetailsView_MenuItems_SetAsWatched");
                phone.Do("type messageService_dateInput 2026-12-01");
                // android:button1 confirms the typed date.
                phone.Do("tap android:button1");
            }
            finally
            {
                LocalSettingsService.Instance.Movies_SetAsWatchedAtCurrentDate = true;
            }
            await ServicesFixture.SettleUntilAsync(phone, () => me.History.Count(h => h.Kind == "movie" && h.ItemId == 2003) == 1);
            // The history entry is converted to local time before taking its date, since the typed
            // date 2026-12-01 is a local calendar day.
            Assert.Equal(new System.DateTime(2026, 12, 1), me.History.Single(h => h.ItemId == 2003).WatchedAt.ToLocalTime().Date);

            // The rewatch item appears once the movie is watched. Using it adds a second history
            // entry rather than replacing the first.
            await ServicesFixture.SettleUntilAsync(phone, () => StandInScreen.GetOptionsMenu(StandInScreen.TopActivity).FindItem(MIROVIA.Droid.Resource.Id.MovieDetailsView_MenuItems_SetReWatched).IsVisible);
            phone.Do("menu MovieDetailsView_MenuItems_SetReWatched");
            await ServicesFixture.SettleUntilAsync(phone, () => me.History.Count(h => h.Kind == "movie" && h.ItemId == 2003) == 2);

            // Setting the movie as not watched clears both history entries at once.
            phone.Do("menu MovieDetailsView_MenuItems_SetAsNotWatched");
            await ServicesFixture.SettleUntilAsync(phone, () => !me.History.Any(h => h.Kind == "movie" && h.ItemId == 2003));

            await ServicesFixture.SettleUntilAsync(phone, () => StandInScreen.GetOptionsMenu(StandInScreen.TopActivity).FindItem(MIROVIA.Droid.Resource.Id.MovieDetailsView_MenuItems_RemoveFromAllLists).IsVisible);
            phone.Do("menu MovieDetailsView_MenuItems_RemoveFromAllLists");
            // Settles before looking for a confirmation dialog, and taps its positive button only
            // if one is shown. This keeps the test working whether or not removal asks first.
            phone.Settle();
            if (phone.DescribeScreen().Contains("android:button1"))
                phone.Do("tap android:button1");
            // Success requires the movie to be gone from both the collection and the watchlist.
            await ServicesFixture.SettleUntilAsync(phone, () => !me.Collection.Any(l => l.Kind == "movie" && l.Id == 2003) && !me.Watchlist.Any(l => l.Kind == "movie" && l.Id == 2003));
        }

        [Fact]
        public async Task AGenreOfAMovieOpensTheTopMoviesOfThatGenreAndTheShowsOfItOnASwitch()
        {
            var phone = await OpenMoviePageAsync("velvet", "The Velvet Heist of Ormond Street");

            // Taps the genre text as shown on the page, including the trailing separator.
            ShowJobsTests.TapText("Comedy, ");
            await ServicesFixture.SettleUntilAsync(phone, () => StandInScreen.TopActivity is MIROVIA.Droid.UI.Views.Genre.GenreView && phone.DescribeScreen().Contains("The Velvet Heist of Ormond Street"));
            // Glacier Nine must not be in the comedy list, so the list is filtered by genre rather
            // than showing every movie.
            Assert.DoesNotContain("Glacier Nine", phone.DescribeScreen());

            // The switch moves the genre view from movies to shows, where a comedy show appears.
            phone.Do("tap GenreView_SwitchMediaTypeButton");
            await ServicesFixture.SettleUntilAsync(phone, () => phone.DescribeScreen().Contains("Kitchen Parliament"));
        }

        [Fact]
        public async Task ACastMemberOfAMovieShowsTheirCardAndThenTheirPageWithTheirCredits()
        {
            var phone = await OpenMoviePageAsync("velvet", "The Velvet Heist of Ormond Street");

            // The director's chip opens their page.
            ShowJobsTests.TapText("Anselm Greaves");
            // Requires the people page to be on top and to show the director's name before going
            // back.
            await ServicesFixture.SettleUntilAsync(phone, () => StandInScreen.TopActivity is PeopleView && phone.DescribeScreen().Contains("#people_name \"Anselm Greaves\""));
            phone.Do("back");

            // A cast member's tile opens theirs: bio and credits, and a credit opens that show.
            phone.Do("tap abc_movie_detail_actor_item_realName");
            // Waiting for a credit title means the credits have loaded, not just the header.
            await ServicesFixture.SettleUntilAsync(phone, () => StandInScreen.TopActivity is PeopleView && phone.DescribeScreen().Contains("Kitchen Parliament"));
            var screen = phone.DescribeScreen();
            Assert.Contains("#people_name \"Tomas Brevik\"", screen);
            Assert.Contains("Comedian and writer", screen);
            Assert.Contains("Acting as Gus", screen);

            // Tapping the credit's placeholder opens the show details. The title is checked
            // null-safely, because ShowInfo may still be loading.
            phone.Do("tap show_placeholer");
            await ServicesFixture.SettleUntilAsync(phone, () => StandInScreen.TopActivity is ShowDetailsView show && show.ViewModel.ShowInfo?.Title == "Kitchen Parliament");
        }

        [Fact]
        public async Task TheDiscoverTabShowsTheRecommendedReleasedTrendingPopularAndGenreRows()
        {
            await _services.SignInAsync();
            var phone = SwitchOn();
            // Three left swipes move the home pager three pages on, which the test expects to be
            // the discover tab.
            phone.Do("swipe home_viewPager left");
            phone.Do("swipe home_viewPager left");
            phone.Do("swipe home_viewPager left");
            // The genre row label is the last thing the test waits for before reading the screen.
            await ServicesFixture.SettleUntilAsync(phone, () => phone.DescribeScreen().Contains("\"SCIENCE-FICTION\""));

            var screen = phone.DescribeScreen();
            // Month names come from the current culture and are uppercased, so the expected
            // headers match for both this month and next.
            var month = System.DateTime.Now.ToString("MMMM").ToUpper();
            var nextMonth = System.DateTime.Now.AddMonths(1).ToString("MMMM").ToUpper();
            Assert.Contains(string.Format(Translations("Home_Code_Popular_ReleasedThisMonthFormat"), month), screen);
            Assert.Contains(string.Format(Translations("Home_Code_Popular_ReleasedThisMonthFormat"), nextMonth), screen);
            Assert.Contains("\"" + Translations("Home_Code_Popular_Trending") + "\"", screen);
            Assert.Contains("\"COMEDY\"", screen);
            Assert.Contains("Kitchen Parliament", screen);

            // The top-by-genre entry opens the top shows of every genre.
            phone.Do("tap \"" + Translations("Home_Popular_TopByGenreSectionHeader") + "\"");
            // Asserted without settling, so the genre view must already be on top right after the
            // tap.
            Assert.IsType<MIROVIA.Droid.UI.Views.Genre.GenreView>(StandInScreen.TopActivity);
        }

        [Fact]
        public async Task TheMoviesDiscoverTabShowsTheRecommendedReleasedTrendingAndPopularRows()
        {
            await _services.SignInAsync();
            // A movie the user has in no list, so the rows suggest it.
            foreach (var list in new[] { "watchlist", "collection", "history" })
                await _services.ElsewhereAsync(list + "/remove", "{\"movies\":[{\"ids\":{\"trakt\":2003}}]}");
            var phone = SwitchOn();
            ServicesFixture.Synchronised(phone);
            phone.Do("menu home_menu_movies");
            // Discover is the first tab, whichever tab the movie start page setting opens.
            for (var i = 0; i < 4; i++)
                phone.Do("swipe MoviesListsView_ViewPager right");
            // Also waits for the Velvet Heist tile, because the tap below needs it on screen.
            await ServicesFixture.SettleUntilAsync(phone, () => phone.DescribeScreen().Contains("\"SCIENCE-FICTION\"")
                && phone.DescribeScreen().Contains("#show_title \"The Velvet Heist of Ormond Street\""));

            var screen = phone.DescribeScreen();
            var month = System.DateTime.Now.ToString("MMMM").ToUpper();
            var nextMonth = System.DateTime.Now.AddMonths(1).ToString("MMMM").ToUpper();
            Assert.Contains("\"" + Translations("Home_Code_Popular_Recommandations") + "\"", screen);
            Assert.Contains(string.Format(Translations("Home_Code_Popular_MoviesReleasedThisMonthFormat"), month), screen);
            Assert.Contains(string.Format(Translations("Home_Code_Popular_MoviesReleasedThisMonthFormat"), nextMonth), screen);
            Assert.Contains("\"" + Translations("Home_Code_Popular_Anticipated") + "\"", screen);
            Assert.Contains("\"US BOX OFFICE\"", screen);
            Assert.Contains("\"" + Translations("Home_Code_Popular_MovieTrending") + "\"", screen);
            Assert.Contains("\"" + Translations("Home_Code_Popular_MoviePopular") + "\"", screen);

            // A movie's tile opens its quick peek, whose button opens the movie's page.
            var shown = System.Text.RegularExpressions.Regex.Matches(screen, "#show_title \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToList();
            // IndexOf takes the first tile with this title, and + 1 turns it into the one-based
            // tap index.
            phone.Do("tap show_title#" + (shown.IndexOf("The Velvet Heist of Ormond Street") + 1));
            // The quick peek opens first; its open button then leads to the movie's page,
            // identified by the view model's title.
            phone.Do("tap messageService_quickPeekOpenButton");
            await ServicesFixture.SettleUntilAsync(phone, () => StandInScreen.TopActivity is MovieDetailsView page && page.ViewModel.MovieInfo?.Title == "The Velvet Heist of Ormond Street");
        }
    }
}
