/*
 * Binds the weak subscription to the PropertyChanged event, so a handler can follow property
 * changes without the source keeping its object alive.
 */
using System.ComponentModel;

namespace MIROVIA.Helpers.WeakSubscription
{
    public class NotifyPropertyChangedEventSubscription : WeakEventSubscription<INotifyPropertyChanged, PropertyChangedEventArgs>
    {
        public NotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, System.EventHandler<PropertyChangedEventArgs> targetEventHandler)
            : base(source, nameof(INotifyPropertyChanged.PropertyChanged), targetEventHandler)
        {
        }
    }
}
