/*
 * Gives every object a WeakSubscribe call. Each of the four overloads passes its source and
 * handler unchanged to the constructor of the matching subscription type, and the generic ones
 * also pass an event name. It returns the new object, so the caller decides how long to hold it.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace MIROVIA.Helpers.WeakSubscription
{
    public static class WeakSubscriptionExtensionMethods
    {
        public static NotifyPropertyChangedEventSubscription WeakSubscribe(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler)
        {
            return new NotifyPropertyChangedEventSubscription(source, eventHandler);
        }

        public static NotifyCollectionChangedEventSubscription WeakSubscribe(this INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> eventHandler)
        {
            return new NotifyCollectionChangedEventSubscription(source, eventHandler);
        }

        /// <summary>
        /// The event is named by a string rather than a member, so the compiler does not check it;
        /// nameof keeps it in step with renames.
        /// </summary>
        public static WeakEventSubscription<TSource> WeakSubscribe<TSource>(this TSource source, string eventName, EventHandler eventHandler)
            where TSource : class
        {
            return new WeakEventSubscription<TSource>(source, eventName, eventHandler);
        }

        public static WeakEventSubscription<TSource, TEventArgs> WeakSubscribe<TSource, TEventArgs>(this TSource source, string eventName, EventHandler<TEventArgs> eventHandler)
            where TSource : class
        {
            return new WeakEventSubscription<TSource, TEventArgs>(source, eventName, eventHandler);
        }
    }
}
