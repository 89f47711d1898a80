/*
 * Treats MovieInfo values as the same movie when their Ids match ignoring case; no other field is
 * compared, so two differing copies with one Id count as duplicates.
 */
using System;
using System.Collections.Generic;

using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Infra
{
    public class MovieInfoEqualityComparer : IEqualityComparer<MovieInfo>
    {
        public bool Equals(MovieInfo c, MovieInfo e)
        {
            return string.Equals(c.Id, e.Id, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(MovieInfo c)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(c.Id);
        }

        public static readonly MovieInfoEqualityComparer Instance = new MovieInfoEqualityComparer();
    }
}
