/*
 * Maps each type to one instance under a lock. Registering again replaces the instance, and
 * resolving an unregistered type returns default.
 */
using System;
using System.Collections.Generic;

namespace MIROVIA.Helpers.IOC
{
    /// <summary>Keeps one instance per registered type.</summary>
    public class ServiceLocator
    {
        private static readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();

        protected static void RegisterSingletonInternal<T>(T implementation)
        {
            // Keyed by T, not the runtime type, so Resolve needs the same T.
            lock (_singletons)
                _singletons[typeof(T)] = implementation;
        }

        public static T Resolve<T>()
        {
            lock (_singletons)
                return _singletons.TryGetValue(typeof(T), out var instance) ? (T)instance : default;
        }
    }
}
