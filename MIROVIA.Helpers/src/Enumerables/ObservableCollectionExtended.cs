/*
 * Lets a batch of changes reach CollectionChanged listeners as one Reset. While suppression is on,
 * OnCollectionChanged only records that something changed, and switching it off raises the single
 * Reset.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace MIROVIA.Enumerables
{
    public class ObservableCollectionExtended<T> : ObservableCollection<T>
    {
        private bool _supressNotification;
        private bool _changedWhileSupressed;

        public ObservableCollectionExtended()
        {
        }

        public ObservableCollectionExtended(IEnumerable<T> items) : base(items)
        {
        }

        /// <summary>
        /// While true, CollectionChanged is held back; setting it back to false raises one Reset if anything changed.
        /// </summary>
        public bool SupressNotification
        {
            get => _supressNotification;
            set
            {
                _supressNotification = value;
                if (!value && _changedWhileSupressed)
                {
                    _changedWhileSupressed = false;
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
        }

        /// <summary>Adds the items with a single Reset notification.</summary>
        public void AddRange(IEnumerable<T> items)
        {
            // Keeping the previous state means that inside an outer suppression the Reset waits
            // until the outer block ends.
            var previous = _supressNotification;
            // This writes the field, not the property, so turning suppression on raises nothing;
            // an empty items raises no Reset.
            _supressNotification = true;
            foreach (var item in items)
                Add(item);
            SupressNotification = previous;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_supressNotification)
            {
                // PropertyChanged for Count and the indexer is not held back, since
                // ObservableCollection raises it separately.
                _changedWhileSupressed = true;
                return;
            }
            base.OnCollectionChanged(e);
        }
    }
}
