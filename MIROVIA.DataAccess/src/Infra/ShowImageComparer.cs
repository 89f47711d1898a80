/*
 * Treats ShowImage objects as duplicates when their Id strings match ignoring case, for hash-based
 * sets and deduplication; no other image field plays a part.
 */
using System;
using System.Collections.Generic;

using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Infra
{
    public class ShowImageComparer : IEqualityComparer<ShowImage>
    {
        public bool Equals(ShowImage c, ShowImage e)
        {
            return string.Equals(c.Id, e.Id, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(ShowImage c)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(c.Id);
        }

        public static readonly ShowImageComparer Instance = new ShowImageComparer();
    }
}
