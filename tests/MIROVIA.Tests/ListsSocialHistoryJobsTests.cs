/*
 * Plays lists, comments, recommendations, ratings, check-ins and status-change notifications on a
 * phone driven by text commands against the shared stub services. Each test checks both the screen
 * text and the stub's state: the user's lists, comments, recommendations, ratings and current
 * watching item. The phone prints into a StringWriter held by the test instance, so toasts can be
 * asserted from it. The waiting helpers poll with short delays while settling the phone so its
 * background work proceeds. Once their rounds run out they fail through a final assertion. The
 * status test restores the show it changes in a finally block, because the other tests depend on
 * that show's state.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using MIROVIA.Device;
using MIROVIA.Droid.UI.Views;
using MIROVIA.Droid.UI.Views.AddShowToAList;
using MIROVIA.Droid.UI.Views.UserLists;
using Xunit;

namespace MIROVIA.Tests
{
    /// <summary>Lists, comments, ratings, check-ins, history and stats, played on the phone against stubs/Services.</summary>
    [Collection("services")]
    public class ListsSocialHistoryJobsTests
    {
        private readonly ServicesFixture _services;
        /// <summary>
        /// xUnit builds a new test class instance for each test, so every test starts with an empty
        /// output buffer.
        /// </summary>
        private readonly StringWriter _output = new StringWriter();

        public ListsSocialHistoryJobsTests(ServicesFixture services)
        {
            _services = services;
        }

        /// <summary>
        /// Signs in before the phone starts, so the phone starts already signed in.
        /// </summary>
        private async Task<Phone> SignedInPhoneAsync()
        {
            await _services.SignInAsync();
            return new Phone(_services.Address, _output);
        }

        /// <summary>The position (from 1) of the view with that id showing that text, for "tap ID#N".</summary>
        private static int Nth(Phone phone, string id, string text)
        {
            // Collects, in screen order, the quoted text that follows each "#id " marker; the id
            // is escaped, so characters such as dots match literally.
            var texts = Regex.Matches(phone.DescribeScreen(), "#" + Regex.Escape(id) + " \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToList();
            // An exact match is needed, and the first of any duplicate titles is the one taken.
            var index = texts.IndexOf(text);
            Assert.True(index >= 0, text + " not shown as #" + id);
            // Converts to the phone's 1-based numbering: a match at index 0 becomes position 1.
            return index + 1;
        }

        private static async Task WaitForScreenAsync(Phone phone, string text)
        {
            // Up to 300 rounds of 50 ms, about 15 seconds plus settling time, ending early once
            // the text shows.
            for (var i = 0; i < 300 && !phone.DescribeScreen().Contains(text); i++)
            {
                await Task.Delay(50);
                phone.Settle();
            }
            // Run after the loop so a timeout fails with the screen text in the message.
            Assert.Contains(text, phone.DescribeScreen());
        }

        /// <summary>Polls until the services hold the change, letting the app work meanwhile.</summary>
        private static async Task WaitForAsync(Phone phone, Func<bool> condition)
        {
            // Up to 100 rounds of 50 ms, about 5 seconds, with the app settling between checks.
            for (var i = 0; i < 100 && !condition(); i++)
            {
                await Task.Delay(50);
                phone.Settle();
            }
            // The condition is evaluated once more, so a change arriving in the last round still
            // passes.
            Assert.True(condition());
        }

        private static string T(string key) => MIROVIA.i18n.Translations.ResourceManager.GetString(key);

        /// <summary>
        /// Matches the owner and the exact name, giving null when no such list exists; the deletion
        /// checks rely on that null.
        /// </summary>
        private Services.UserList MyList(string name) => _services.State.Lists.FirstOrDefault(l => l.Owner == _services.State.Me.Username && l.Name == name);

        [Fact]
        public async Task MyListsAreCreatedSortedRenamedAndDeleted()
        {
            var phone = await SignedInPhoneAsync();
            phone.Do("menu home_menu_userLists");
            Assert.IsType<UserListsView>(StandInScreen.TopActivity);
            await WaitForScreenAsync(phone, "\"" + T("Home_UserLists_Code_LikedLists") + "\"");
            // No unfilled format placeholder may be left in the list counts.
            Assert.DoesNotContain("{0}", phone.DescribeScreen());

            phone.Do("menu userLists_createList");
            // Confirming with an empty name must print the mandatory-name toast into the output
            // buffer, with no list created.
            phone.Do("tap android:button1");
            Assert.Contains(T("ListCreation_NameMandatoryToast"), _output.ToString());
            foreach (var name in new[] { "Zeta picks", "Alpha night" })
            {
                phone.Do("menu userLists_createList");
                phone.Do("type messageService_listName " + name);
                phone.Do("tap android:button1");
                // Each list must reach the stub before the next one is created.
                await WaitForAsync(phone, () => MyList(name) != null);
            }

            phone.Do("menu actionSort");
            phone.Do("tap android:text1#1");
            await WaitForScreenAsync(phone, "Zeta picks");
            // With the first sort option, Alpha night lists above Zeta picks.
            Assert.True(Nth(phone, "name", "Alpha night") < Nth(phone, "name", "Zeta picks"));

            phone.Do("tap name#" + Nth(phone, "name", "Alpha night"));
            Assert.IsType<ListContentView>(StandInScreen.TopActivity);
            phone.Do("menu actionEdit");
            phone.Do("type messageService_listName Alpha night renamed");
            phone.Do("tap android:button1");
            await WaitForAsync(phone, () => MyList("Alpha night renamed") != null);

            phone.Do("menu actionDelete");
            phone.Do("tap android:button1");
            await WaitForAsync(phone, () => MyList("Alpha night renamed") == null);
            // Deleting the renamed list must leave the other one.
            Assert.NotNull(MyList("Zeta picks"));
        }

        [Fact]
        public async Task AListIsBrowsedAndAShowFromItIsAddedToAndRemovedFromMyList()
        {
            var phone = await SignedInPhoneAsync();
            phone.Do("menu home_menu_userLists");
            phone.Do("menu userLists_createList");
            phone.Do("type messageService_listName Weekend queue");
            phone.Do("tap android:button1");
            await WaitForAsync(phone, () => MyList("Weekend queue") != null);
            await WaitForScreenAsync(phone, "Weekend queue");

            phone.Do("tap name#" + Nth(phone, "name", "Rainy weekend"));
            await WaitForScreenAsync(phone, "Kitchen Parliament");
            // The row title view id depends on the list's layout, so the details variant is used
            // when it is present.
            var title = phone.DescribeScreen().Contains("#list_content_row_title_details") ? "list_content_row_title_details" : "list_content_row_title";
            phone.Do("menu actionSort");
            phone.Do("tap android:text1#2");
            // The second sort option puts the movie above Kitchen Parliament.
            Assert.True(Nth(phone, title, "The Velvet Heist of Ormond Street") < Nth(phone, title, "Kitchen Parliament"));

            phone.Do($"tap {title}#{Nth(phone, title, "Kitchen Parliament")}");
            Assert.IsType<ShowDetailsView>(StandInScreen.TopActivity);
            phone.Do("menu ShowDetailsView_MenuItems_AddToList");
            Assert.IsType<AddMediaItemToAListView>(StandInScreen.TopActivity);
            await WaitForScreenAsync(phone, "Weekend queue");
            // Finds the "Weekend queue" checkbox among the "#enable [ ]" rows on each call, since
            // the screen changes; for rows "[x] Rainy weekend" then "[ ] Weekend queue" it gives
            // "enable#2".
            string Box() => "enable#" + (Regex.Matches(phone.DescribeScreen(), "#enable \\[.\\] ([^\\r\\n]*)").Select(m => m.Groups[1].Value.Trim()).ToList().IndexOf("Weekend queue") + 1);

            phone.Do("tap " + Box());
            // Show 1003, Kitchen Parliament, must be an item of the list on the stub.
            await WaitForAsync(phone, () => MyList("Weekend queue").Items.Any(i => i.Kind == "show" && i.Id == 1003));
            Assert.Contains("[x] Weekend queue", phone.DescribeScreen());
            phone.Do("tap " + Box());
            await WaitForAsync(phone, () => !MyList("Weekend queue").Items.Any(i => i.Kind == "show" && i.Id == 1003));
            await WaitForScreenAsync(phone, "[ ] Weekend queue");
            phone.Do("tap " + Box());
            // The third tap adds the show again, so the list ends holding it.
            await WaitForAsync(phone, () => MyList("Weekend queue").Items.Any(i => i.Kind == "show" && i.Id == 1003));

            // A movie joins the list too, then the show is removed from inside the list.
            phone.Do("back");
            // The two backs leave the add-to-list view, then the show page, returning to the
            // browsed list.
            phone.Do("back");
            phone.Do($"tap {title}#{Nth(phone, title, "The Velvet Heist of Ormond Street")}");
            phone.Do("menu MovieDetailsView_MenuItems_AddToList");
            await WaitForScreenAsync(phone, "[ ] Weekend queue");
            phone.Do("tap " + Box());
            await WaitForAsync(phone, () => MyList("Weekend queue").Items.Any(i => i.Kind == "movie" && i.Id == 2003));
            phone.Do("back");
            phone.Do("back");
            // Three backs leave the add-to-list view, the movie page and the browsed list,
            // reaching the lists page.
            phone.Do("back");
            Assert.IsType<UserListsView>(StandInScreen.TopActivity);
            phone.Do("tap name#" + Nth(phone, "name", "Weekend queue"));
            await WaitForScreenAsync(phone, "Kitchen Parliament");
            title = phone.DescribeScreen().Contains("#list_content_row_title_details") ? "list_content_row_title_details" : "list_content_row_title";
            // The long press on the row opens the menu that removes it from the list.
            phone.Do($"tap {title}#{Nth(phone, title, "Kitchen Parliament")} long");
            phone.Do("tap remove_from_list");
            await WaitForAsync(phone, () => !MyList("Weekend queue").Items.Any(i => i.Kind == "show" && i.Id == 1003));
            // Removing the show must keep the movie added before.
            Assert.Contains(MyList("Weekend queue").Items, i => i.Kind == "movie" && i.Id == 2003);
            Assert.DoesNotContain("Kitchen Parliament", phone.DescribeScreen());
            Assert.Contains("The Velvet Heist of Ormond Street", phone.DescribeScreen());
        }

        [Fact]
        public async Task ShowCommentsAreReadLikedAndAnsweredAndATooShortCommentIsAskedAgain()
        {
            var phone = await SignedInPhoneAsync();
            // Opening a trakt URL leads to a show's page; that show's comments are stored under
            // show 1001.
            phone.Do("open https://trakt.tv/shows/the-saltmarsh-ledger");
            // Three swipes left move the show pager to its comments page.
            for (var i = 0; i < 3; i++)
                phone.Do("swipe ShowDetailsView_ViewPager left");
            await WaitForScreenAsync(phone, "The lighthouse scene in this season is the best thing the show has done so far.");
            Assert.Contains("1 reply - ", phone.DescribeScreen());

            phone.Do("tap show_details_comments_floating_action_button");
            phone.Do("type messageService_textInput Too short here");
            phone.Do("tap android:button1");
            // A comment of four words is refused with the at-least-five-words message.
            Assert.Contains(T("AddComment_AtLeast5Words"), phone.DescribeScreen());
            // Confirming the message brings back the input for a new text.
            phone.Do("tap android:button1");
            phone.Do("type messageService_textInput The harbour clerk arc is wonderfully tense");
            phone.Do("tap android:button1");
            await WaitForAsync(phone, () => _services.State.Comments.Any(c => c.Text == "The harbour clerk arc is wonderfully tense" && c.Kind == "show" && c.ItemId == 1001));
            // The refused text never reached the stub.
            Assert.DoesNotContain(_services.State.Comments, c => c.Text == "Too short here");

            // The comment's position is also the position of its more-action button, since each
            // cell shows both.
            var lighthouse = Nth(phone, "show_details_comments_cell_comment_text", "The lighthouse scene in this season is the best thing the show has done so far.");
            var comment = _services.State.Comments.Single(c => c.Text.StartsWith("The lighthouse scene"));
            phone.Do("tap show_details_comments_cell_more_action#" + lighthouse);
            Assert.Contains("Like Tess Okafor's comment", phone.DescribeScreen());
            phone.Do("tap show_details_comments_item_small_cell_menu_like");
            // The like is recorded on the stub under my username.
            await WaitForAsync(phone, () => comment.Likes.ContainsKey(_services.State.Me.Username));

            // Tapping the comment text opens its replies, which show the existing reply.
            phone.Do("tap show_details_comments_cell_comment_text#" + lighthouse);
            Assert.Contains("Agreed, and the music in that scene was perfect too.", phone.DescribeScreen());
            // The third button starts a reply to the open comment.
            phone.Do("tap android:button3");
            phone.Do("type messageService_textInput The fog machine deserves an award too");
            phone.Do("tap android:button1");
            // The reply is stored with this comment's id as its parent.
            await WaitForAsync(phone, () => _services.State.Comments.Any(c => c.ParentId == comment.Id && c.Text == "The fog machine deserves an award too"));
        }

        [Fact]
        public async Task AMovieIsRecommendedRatedAndCheckedInAndTheNextCheckinShowsAndCancelsTheActiveOne()
        {
            // Clears any check-in left by an earlier test, so the first check-in here meets no
            // active one.
            _services.State.Me.Watching = null;
            var phone = await SignedInPhoneAsync();
            phone.Do("menu home_menu_userLists");
            phone.Do("tap name#" + Nth(phone, "name", "Rainy weekend"));
            await WaitForScreenAsync(phone, "The Velvet Heist of Ormond Street");
            var title = phone.DescribeScreen().Contains("#list_content_row_title_details") ? "list_content_row_title_details" : "list_content_row_title";

            phone.Do($"tap {title}#{Nth(phone, title, "The Velvet Heist of Ormond Street")}");
            Assert.IsType<MovieDetailsView>(StandInScreen.TopActivity);
            phone.Do("menu MovieDetailsView_MenuItems_AddToPersonalRecommendations");
            await WaitForAsync(phone, () => _services.State.Me.Recommendations.Any(r => r.Kind == "movie" && r.Id == 2003));

            phone.Do("menu MovieDetailsView_MenuItems_Rate");
            Assert.Contains("\"Rate The Velvet Heist of Ormond Street\"", phone.DescribeScreen());
            // The stub records the second rating option as a 9.
            phone.Do("tap android:text1#2");
            await WaitForAsync(phone, () => _services.State.Me.Ratings.Any(r => r.Kind == "movie" && r.Id == 2003 && r.Rating == 9));

            phone.Do("menu MovieDetailsView_MenuItems_CheckIn");
            // The check-in dialog opens with the sharing network already ticked.
            await WaitForScreenAsync(phone, "#messageService_checkinNetwork [x]");
            phone.Do("type messageService_textInput Popcorn ready");
            phone.Do("tap android:button1");
            await WaitForAsync(phone, () => _services.State.Me.Watching?.Id == 2003);
            // The sharing settings sent with the check-in enable twitter.
            Assert.Contains("\"twitter\":true", _services.State.Me.Watching.Sharing);

            phone.Do("back");
            phone.Do($"tap {title}#{Nth(phone, title, "Paper Lanterns Over Vell")}");
            phone.Do("menu MovieDetailsView_MenuItems_CheckIn");
            // A second check-in first shows the movie already being watched.
            await WaitForScreenAsync(phone, T("CheckinEpisodeView_YouAreAWatchingSomething_Text") + " The Velvet Heist of Ormond Street");
            // The third button cancels the active check-in, then the check-in dialog is offered.
            phone.Do("tap android:button3");
            await WaitForAsync(phone, () => _services.State.Me.Watching == null);
            await WaitForScreenAsync(phone, "#android:button1");
            phone.Do("tap android:button1");
            // The new check-in replaces the cancelled one: movie 2001 is now watched.
            await WaitForAsync(phone, () => _services.State.Me.Watching?.Id == 2001);

            // Back on the lists page, loaded before the movie was recommended: my recommendations count it, and open on what they count.
            phone.Do("back");
            phone.Do("back");
            var count = _services.State.Me.Recommendations.Count;
            // The count label uses the plural key above one and the singular key otherwise: with 2
            // recommendations the plural text is formatted with 2 and "-".
            var countText = string.Format(T(count > 1 ? "Home_UserLists_Code_NumberOfElementPlural" : "Home_UserLists_Code_NumberOfElementSingle"), count, "-");
            // Splitting at "#name " cuts the screen into rows that each start with a list's name
            // and carry that row's other lines, so the count is read from the recommendations row.
            await WaitForAsync(phone, () => phone.DescribeScreen().Split("#name ").Any(row => row.StartsWith("\"" + T("MyRecommendations_Name") + "\"") && row.Contains(countText)));
            phone.Do("tap name#" + Nth(phone, "name", T("MyRecommendations_Name")));
            await WaitForScreenAsync(phone, "The Velvet Heist of Ormond Street");
            // Every recommendation appears as one row title, so the number of title views equals
            // the count.
            Assert.Equal(count, Regex.Matches(phone.DescribeScreen(), "#" + title + " ").Count);
        }

        [Fact]
        public async Task AFollowedShowThatChangesStatusIsNotifiedListedAndOpensFromTheStatusChanges()
        {
            var settings = MIROVIA.Core.Common.LocalSettingsService.Instance;
            // The catalogue's show object for Kitchen Parliament; its ended flag is what the stub
            // reports for the show.
            var kitchen = _services.State.Catalogue.Shows.Single(s => s.Id == 1003);
            await _services.SignInAsync();
            await _services.OnlyWatchedElsewhereAsync("1003", "10030101");
            var phone = new Phone(_services.Address, _output);
            ServicesFixture.Synchronised(phone);
            // The finally block restores the show even when an assertion fails.
            try
            {
                // Kitchen Parliament, ended, is renewed on trakt; the user pulls to refresh a day later (a full refresh is due).
                lock (_services.State.Sync)
                    kitchen.Ended = false;
                settings.Sync_LastFullSyncDate = DateTime.UtcNow.AddDays(-1);
                var before = StandInLog.LastSequence;
                phone.Do("swipe myShowsFragment_SwipeRefreshLayout down");
                ServicesFixture.Synchronised(phone);
                // The status change is written from the translated status names joined by an
                // arrow, as the notification shows it.
                var change = T("Global_ShowStatus_Ended") + " → " + T("Global_ShowStatus_Returning");
                // The last notification since the saved sequence that names the show; null fails
                // the next assertion.
                var notification = StandInLog.Since(before).LastOrDefault(e => e.Kind == "notification" && e.Text.Contains("Kitchen Parliament : "));
                Assert.Contains("Kitchen Parliament : " + change, notification?.Text);

                // The notification's tap opens the app on the status changes.
                var posted = ((NotificationManager)Application.Context.GetSystemService(Android.Content.Context.NotificationService)).StandInPosted.ToList();
                // The tap uses the phone's 1-based position of that notification among those
                // posted.
                phone.Do("tap notification " + (posted.FindLastIndex(n => n.Contains("Kitchen Parliament : ")) + 1));
                await WaitForScreenAsync(phone, "#SubTitle \"" + change + "\"");
                Assert.IsType<MIROVIA.Droid.UI.Views.ShowStatusChanges.ShowStatusChangesView>(StandInScreen.TopActivity);

                // The status-change row titles start with the show name followed by " - ".
                var row = Regex.Matches(phone.DescribeScreen(), "#Title \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToList().FindIndex(t => t.StartsWith("Kitchen Parliament - "));
                phone.Do("tap Title#" + (row + 1));
                // The show page loads its details asynchronously, so the title is polled rather
                // than read once.
                await WaitForAsync(phone, () => StandInScreen.TopActivity is ShowDetailsView show && show.ViewModel.ShowInfo?.Title == "Kitchen Parliament");
            }
            finally
            {
                // The show ends again and the app's cache learns it, as the other tests expect.
                lock (_services.State.Sync)
                    kitchen.Ended = true;
                settings.Sync_LastFullSyncDate = DateTime.UtcNow.AddDays(-1);
                ServicesFixture.Synchronised(phone);
            }
        }
    }
}
