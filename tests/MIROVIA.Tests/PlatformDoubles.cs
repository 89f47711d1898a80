using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.Core;
using MIROVIA.Core.Common;
using MIROVIA.Core.Infra;
using MIROVIA.Helpers.IOC;
using MIROVIA.Helpers.TimeZones;

namespace MIROVIA.Tests
{
    /// <summary>
    /// What the Android app registers at start for the core (dialogs, navigation, analytics …), for the core's
    /// tests: each call answers the default of its type; the main thread is the caller's.
    /// </summary>
    public class PlatformDouble : DispatchProxy
    {
        protected override object Invoke(MethodInfo method, object[] args)
        {
            // Handles three cases in order. Plain Task returns a completed task. Task<T> returns a
            // completed task holding default(T). Anything else returns default, with void and
            // reference types giving null.
            var type = method.ReturnType;
            if (type == typeof(Task))
                return Task.CompletedTask;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var result = type.GenericTypeArguments[0];
                // T is only known at run time, so Task.FromResult is closed over T by reflection.
                // For example, Task<bool> yields a completed task of false, and Task<string>
                // yields one of null.
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(result).Invoke(null, new[] { result.IsValueType ? Activator.CreateInstance(result) : null });
            }
            // void is a value type in reflection, so it is excluded explicitly; otherwise
            // Activator.CreateInstance would be called on it.
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }

        private sealed class MainThread : IMainThreadDispatcher
        {
            public bool RequestMainThreadAction(Action action)
            {
                // Runs the action synchronously on the calling thread and always reports that it
                // ran, so callers never wait for a separate main thread.
                action();
                return true;
            }
        }

        private sealed class DateConverter : IDateConverterService
        {
            /// <summary>
            /// The air time zone argument is ignored; the input is only converted to the machine's
            /// local time.
            /// </summary>
            public DateTime ComputeLocalDateTime(DateTime inputDateTime, string airtimezone) => inputDateTime.ToLocalTime();
        }

        public static void RegisterAll()
        {
            ServiceLocatorMirovia.RegisterSingleton<IMainThreadDispatcher>(new MainThread());
            ServiceLocatorMirovia.RegisterSingleton<IDateConverterService>(new DateConverter());
            // DispatchProxy.Create builds a proxy class that implements the interface and routes
            // every call to Invoke above.
            ServiceLocatorMirovia.RegisterSingleton(Create<IAnalyticsService, PlatformDouble>());
            ServiceLocatorMirovia.RegisterSingleton(Create<IMessageService, PlatformDouble>());
            ServiceLocatorMirovia.RegisterSingleton(Create<INavigationService, PlatformDouble>());
            ServiceLocatorMirovia.RegisterSingleton(Create<INotificationsService, PlatformDouble>());
            ServiceLocatorMirovia.RegisterSingleton(Create<ICalendarService, PlatformDouble>());
            ServiceLocatorMirovia.RegisterSingleton(Create<IInAppPurchaseManager, PlatformDouble>());
        }
    }
}
