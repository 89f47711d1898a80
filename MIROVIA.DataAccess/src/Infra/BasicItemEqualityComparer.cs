using System;
using System.Collections.Generic;

namespace MIROVIA.DataAccess.Infra
{
    /// <summary>Two items are equal when the key chosen for them is equal.</summary>
    public class BasicItemEqualityComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, object> _keySelector;

        public BasicItemEqualityComparer(Func<T, object> keySelector)
        {
            _keySelector = keySelector;
        }

        public bool Equals(T x, T y) => Object.Equals(_keySelector(x), _keySelector(y));

        public int GetHashCode(T obj) => _keySelector(obj)?.GetHashCode() ?? 0;
    }
}
