/*
 * Compares ShowInfo objects only by Id, ignoring case, so collections keep one entry per show Id
 * whatever the other fields hold.
 */
using System;
using System.Collections.Generic;

using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Infra
{
    public class ShowInfoEqualityComparer : IEqualityComparer<ShowInfo>
    {
        public bool Equals(ShowInfo c, ShowInfo e)
        {
            return string.Equals(c.Id, e.Id, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(ShowInfo c)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(c.Id);
        }

        public static readonly ShowInfoEqualityComparer Instance = new ShowInfoEqualityComparer();
    }
}
