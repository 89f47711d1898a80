/*
 * Identifies Rating objects by Id with ordinal, case-insensitive matching; Equals and GetHashCode
 * share that rule, and one static instance serves all callers.
 */
using System;
using System.Collections.Generic;

using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Infra
{
    public class RatingEqualityComparer : IEqualityComparer<Rating>
    {
        public bool Equals(Rating c, Rating e)
        {
            return string.Equals(c.Id, e.Id, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(Rating c)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(c.Id);
        }

        public static readonly RatingEqualityComparer Instance = new RatingEqualityComparer();
    }
}
