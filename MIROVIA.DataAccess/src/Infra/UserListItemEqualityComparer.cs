/*
 * Treats UserListItem entries as the same item when their Ids match ignoring case, for example
 * "x9" and "X9", letting sets and Distinct drop duplicates from a list.
 */
using System;
using System.Collections.Generic;

using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Infra
{
    public class UserListItemEqualityComparer : IEqualityComparer<UserListItem>
    {
        public bool Equals(UserListItem c, UserListItem e)
        {
            return string.Equals(c.Id, e.Id, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(UserListItem c)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(c.Id);
        }

        public static readonly UserListItemEqualityComparer Instance = new UserListItemEqualityComparer();
    }
}
