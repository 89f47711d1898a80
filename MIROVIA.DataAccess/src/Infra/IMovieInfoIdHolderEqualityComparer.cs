/*
 * Matches any IMovieInfoIdHolder by its Id, ignoring case; unlike the other comparers it has no
 * shared Instance, so callers construct one for each element type.
 */
using System;
using System.Collections.Generic;

using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Infra
{
    public class IMovieInfoIdHolderEqualityComparer<T> : IEqualityComparer<T> where T : IMovieInfoIdHolder
    {
        public bool Equals(T c, T e)
        {
            return string.Equals(c.Id, e.Id, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(T c)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(c.Id);
        }
    }
}
