/*
 * Identity comparer for ModelBaseWithId: two models are equal when their Id strings match
 * case-insensitively, for example "ab12" and "AB12", whatever their other fields hold.
 */
using System;
using System.Collections.Generic;

using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Infra
{
    public class ModelBaseWithIdEqualityComparer : IEqualityComparer<ModelBaseWithId>
    {
        public bool Equals(ModelBaseWithId c, ModelBaseWithId e)
        {
            return string.Equals(c.Id, e.Id, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(ModelBaseWithId c)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(c.Id);
        }

        /// <summary>
        /// Holds no state, so this single instance can be shared by all callers.
        /// </summary>
        public static readonly ModelBaseWithIdEqualityComparer Instance = new ModelBaseWithIdEqualityComparer();
    }
}
