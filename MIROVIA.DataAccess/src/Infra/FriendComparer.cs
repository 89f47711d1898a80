/*
 * Matches Friend objects by username alone, ignoring case, so sets, dictionaries and Distinct
 * treat "Bob" and "bob" as one friend.
 */
using System;
using System.Collections.Generic;

using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Infra
{
    public class FriendComparer : IEqualityComparer<Friend>
    {
        public bool Equals(Friend c, Friend e)
        {
            return string.Equals(c.Username, e.Username, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(Friend c)
        {
            // Hashes with the same case-insensitive rule as Equals, so matching usernames always
            // land in the same bucket.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(c.Username);
        }

        public static readonly FriendComparer Instance = new FriendComparer();
    }
}
