/*
 * Matches ShowInfoLight objects by Id with an ordinal, case-insensitive comparison, and hashes
 * with the same comparer, so equal Ids always produce equal hash codes.
 */
using System;
using System.Collections.Generic;

namespace MIROVIA.DataAccess.Infra
{
    public class ShowInfoLightEqualityComparer : IEqualityComparer<ShowInfoLight>
    {
        public bool Equals(ShowInfoLight c, ShowInfoLight e)
        {
            return string.Equals(c.Id, e.Id, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(ShowInfoLight c)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(c.Id);
        }

        public static readonly ShowInfoLightEqualityComparer Instance = new ShowInfoLightEqualityComparer();
    }
}
