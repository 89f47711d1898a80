using System.Collections.Generic;

namespace MIROVIA.Enumerables
{
    /// <summary>A list of items grouped under a key.</summary>
    public class KeyedList<TKey, TItem> : List<TItem>
    {
        public KeyedList(TKey key)
        {
            Key = key;
        }

        public KeyedList(TKey key, IEnumerable<TItem> items) : base(items)
        {
            Key = key;
        }

        public TKey Key { get; set; }
    }

    /// <summary>An observable list of items grouped under a key.</summary>
    public class ObservableKeyedList<TKey, TItem> : ObservableCollectionExtended<TItem>
    {
        public ObservableKeyedList(TKey key)
        {
            Key = key;
        }

        public ObservableKeyedList(TKey key, IEnumerable<TItem> items) : base(items)
        {
            Key = key;
        }

        public TKey Key { get; set; }
    }
}
