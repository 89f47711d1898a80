/*
 * The constructor finds the event by name, keeps weak references to the source and the handler's
 * target, and subscribes a delegate bound to this object. Each time the event is raised,
 * OnSourceEvent looks up the target and invokes the stored method on it by reflection; if the
 * target has been collected, it unsubscribes instead. The _subscribed flag makes adding and
 * removing idempotent, so Dispose after a self-removal does nothing. The source ends up holding
 * only this small object, never the subscriber.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace MIROVIA.Helpers.WeakSubscription
{
    /// <summary>
    /// Subscribes to an event of the source without the source keeping the subscriber alive:
    /// the handler's target is only weakly referenced, and the subscription removes itself from the
    /// source once that target is gone. Dispose to unsubscribe.
    /// </summary>
    public class WeakEventSubscription<TSource, TEventArgs> : IDisposable
        where TSource : class
    {
        private readonly WeakReference<TSource> _sourceReference;
        /// <summary>
        /// Holds the handler's target; it is null for a static handler.
        /// </summary>
        private readonly WeakReference _targetReference;
        private readonly object _closureTarget;
        private readonly MethodInfo _eventHandlerMethodInfo;
        private readonly EventInfo _sourceEventInfo;
        private readonly Delegate _ourEventHandler;
        /// <summary>
        /// True only while our handler is attached to a live source.
        /// </summary>
        private bool _subscribed;

        public WeakEventSubscription(TSource source, string sourceEventName, EventHandler<TEventArgs> targetEventHandler)
            : this(source, sourceEventName, (Delegate)targetEventHandler)
        {
        }

        protected WeakEventSubscription(TSource source, string sourceEventName, Delegate targetEventHandler)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (targetEventHandler == null)
            {
                throw new ArgumentNullException(nameof(targetEventHandler));
            }

            // The declared type is searched first, then the runtime type, so events declared only
            // on the concrete class are also found; no match throws.
            _sourceEventInfo = typeof(TSource).GetEvent(sourceEventName)
                ?? source.GetType().GetEvent(sourceEventName)
                ?? throw new ArgumentException($"Event {sourceEventName} not found on {typeof(TSource).Name}", nameof(sourceEventName));

            _sourceReference = new WeakReference<TSource>(source);
            _eventHandlerMethodInfo = targetEventHandler.GetMethodInfo();
            _targetReference = new WeakReference(targetEventHandler.Target);

            // A lambda capturing locals gets a compiler-made closure as target that nobody else
            // holds: it is kept here, or the subscription would die at the next collection.
            if (targetEventHandler.Target?.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false) == true)
            {
                _closureTarget = targetEventHandler.Target;
            }

            // The delegate takes the event's own handler type but points at OnSourceEvent, so that
            // method's signature must fit the event, or CreateDelegate throws.
            _ourEventHandler = Delegate.CreateDelegate(_sourceEventInfo.EventHandlerType, this,
                typeof(WeakEventSubscription<TSource, TEventArgs>).GetMethod(nameof(OnSourceEvent), BindingFlags.Instance | BindingFlags.NonPublic));

            AddEventHandler();
        }

        protected void OnSourceEvent(object sender, TEventArgs e)
        {
            var target = _targetReference.Target;
            // Static handlers have no target and are invoked with null.
            if (target != null || _eventHandlerMethodInfo.IsStatic)
            {
                try
                {
                    _eventHandlerMethodInfo.Invoke(target, new object[] { sender, e });
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    // Rethrows the handler's own exception with its original stack, not the
                    // reflection wrapper.
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
            else
            {
                RemoveEventHandler();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                RemoveEventHandler();
            }
        }

        private void AddEventHandler()
        {
            if (_subscribed)
            {
                return;
            }

            // A source already collected leaves nothing subscribed, and the flag stays false.
            if (_sourceReference.TryGetTarget(out var source))
            {
                _sourceEventInfo.AddEventHandler(source, _ourEventHandler);
                _subscribed = true;
            }
        }

        private void RemoveEventHandler()
        {
            if (!_subscribed)
            {
                return;
            }

            if (_sourceReference.TryGetTarget(out var source))
            {
                _sourceEventInfo.RemoveEventHandler(source, _ourEventHandler);
            }

            // Cleared even when the source is gone, since there is then nothing left to detach
            // from.
            _subscribed = false;
        }
    }

    /// <summary>
    /// A weak subscription to an event whose handler takes plain EventArgs.
    /// </summary>
    public class WeakEventSubscription<TSource> : WeakEventSubscription<TSource, EventArgs>
        where TSource : class
    {
        /// <summary>
        /// A plain EventHandler goes through the Delegate constructor; OnSourceEvent's EventArgs
        /// parameter matches its signature.
        /// </summary>
        public WeakEventSubscription(TSource source, string sourceEventName, EventHandler targetEventHandler)
            : base(source, sourceEventName, targetEventHandler)
        {
        }
    }
}
