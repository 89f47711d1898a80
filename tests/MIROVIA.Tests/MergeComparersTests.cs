/*
 * Checks the equality comparers that decide when a local and a remote item are the same, using
 * LINQ Distinct and direct Equals calls. Pending seen or unseen changes count as one only when
 * every field matches, and null is equal only to null. Shows are matched by Id regardless of case,
 * and friends by username.
 */
using System;
using System.Linq;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using Xunit;

namespace MIROVIA.Tests
{
    /// <summary>The comparers that merge local and remote results.</summary>
    public class MergeComparersTests
    {
        [Fact]
        public void PendingSeenChangesMergeOnlyWhenEveryFieldMatches()
        {
            var when = new DateTime(2026, 1, 2, 20, 0, 0, DateTimeKind.Utc);
            // The local factory fixes ShowId and derives EpisodeId from the episode number, so two
            // items differ only in the arguments passed.
            ItemToSetAsSeenOrUnseen Item(bool seen, int episode, DateTime? at) => new ItemToSetAsSeenOrUnseen
            {
                IsSeen = seen, ShowId = "12", SeasonNumber = 1, EpisodeNumber = episode, EpisodeId = "ep" + episode, When = at
            };

            // Only the first two items are identical and merge into one, giving 5 - 1 = 4. Each of
            // the others differs from the first in one respect: IsSeen, the episode (number and
            // id), or a null When.
            var pending = new[] { Item(true, 1, when), Item(true, 1, when), Item(false, 1, when), Item(true, 2, when), Item(true, 1, null) };

            var merged = pending.Distinct(ItemToSetAsSeenOrUnseenComparer.Instance).ToList();

            Assert.Equal(4, merged.Count);
            Assert.True(ItemToSetAsSeenOrUnseenComparer.Instance.Equals(null, null));
            Assert.False(ItemToSetAsSeenOrUnseenComparer.Instance.Equals(Item(true, 1, when), null));
        }

        [Fact]
        public void ShowsAndFriendsMergeByIdIgnoringCase()
        {
            // "tt01" and "TT01" differ only in case and must compare equal, while "tt02" must not.
            var shows = new[] { new ShowInfo { Id = "tt01" }, new ShowInfo { Id = "TT01" }, new ShowInfo { Id = "tt02" } };
            Assert.True(ShowInfoEqualityComparer.Instance.Equals(shows[0], shows[1]));
            Assert.False(ShowInfoEqualityComparer.Instance.Equals(shows[0], shows[2]));

            // Two friends share the username "Ann", so Distinct keeps 2 of the 3.
            var friends = new[] { new Friend { Username = "Ann" }, new Friend { Username = "Ann" }, new Friend { Username = "Bob" } };
            Assert.Equal(2, friends.Distinct(FriendComparer.Instance).Count());
        }
    }
}
