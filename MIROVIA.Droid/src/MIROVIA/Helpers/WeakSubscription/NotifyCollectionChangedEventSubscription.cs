/*
 * Binds the weak subscription to the CollectionChanged event, so a handler can follow a collection
 * without the collection keeping the handler's object alive.
 */
using System.Collections.Specialized;

namespace MIROVIA.Helpers.WeakSubscription
{
    public class NotifyCollectionChangedEventSubscription : WeakEventSubscription<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>
    {
        public NotifyCollectionChangedEventSubscription(INotifyCollectionChanged source, System.EventHandler<NotifyCollectionChangedEventArgs> targetEventHandler)
            : base(source, nameof(INotifyCollectionChanged.CollectionChanged), targetEventHandler)
        {
        }
    }
}
