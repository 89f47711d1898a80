/*
 * Deduplicates MovieInfoOnHome entries by Id with an ordinal, case-insensitive match; Equals and
 * GetHashCode use that same rule, so hash-based collections stay consistent.
 */
using System;
using System.Collections.Generic;

using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Infra
{
    public class MovieInfoOnHomeEqualityComparer : IEqualityComparer<MovieInfoOnHome>
    {
        public bool Equals(MovieInfoOnHome c, MovieInfoOnHome e)
        {
            return string.Equals(c.Id, e.Id, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(MovieInfoOnHome c)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(c.Id);
        }

        /// <summary>
        /// Stateless, so one shared instance is enough.
        /// </summary>
        public static readonly MovieInfoOnHomeEqualityComparer Instance = new MovieInfoOnHomeEqualityComparer();
    }
}
