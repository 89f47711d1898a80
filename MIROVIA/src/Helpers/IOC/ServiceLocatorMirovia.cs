/*
 * Keeps static shortcut properties for frequently used services next to the general registry of
 * the base ServiceLocator.
 */
using System;
using MIROVIA.Common;
using MIROVIA.Core;
using MIROVIA.Core.Common;
using MIROVIA.Core.Infra;
using MIROVIA.Helpers.TimeZones;

namespace MIROVIA.Helpers.IOC
{
    public class ServiceLocatorMirovia : ServiceLocator
    {
        #region Properties
        // index by Type
        public static IAnalyticsService AnalyticsService { get; set; }

        public static IInAppPurchaseManager InAppPurchaseManager { get; set; }

        public static INotificationsService NotificationsService { get; set; }

        public static IMainThreadDispatcher MainThreadDispatcher { get; set; }

        public static IMessageService MessageService { get; set; }

        public static INavigationService NavigationService { get; set; }

        public static ICalendarService CalendarService { get; set; }
        public static IDateConverterService DateConverterService { get; set; }


        #endregion

        /// <summary>
        /// The match is on the type argument T, not on the instance's runtime type:
        /// RegisterSingleton&lt;IMessageService&gt;(service) fills MessageService, while a call
        /// whose T is the concrete class fills no property. Every call, matched or not, is also
        /// passed to RegisterSingletonInternal, and registering the same interface again replaces
        /// the property.
        /// </summary>
        public static void RegisterSingleton<T>(T implementation)
        {
            if (typeof(T) == typeof(IAnalyticsService))
                AnalyticsService = implementation as IAnalyticsService;
            else if (typeof(T) == typeof(IInAppPurchaseManager))
                InAppPurchaseManager = implementation as IInAppPurchaseManager;
            else if (typeof(T) == typeof(INotificationsService))
                NotificationsService = implementation as INotificationsService;
            else if (typeof(T) == typeof(IMainThreadDispatcher))
                MainThreadDispatcher = implementation as IMainThreadDispatcher;
            else if (typeof(T) == typeof(IMessageService))
                MessageService = implementation as IMessageService;
            else if (typeof(T) == typeof(INavigationService))
                NavigationService = implementation as INavigationService;
            else if (typeof(T) == typeof(ICalendarService))
                CalendarService = implementation as ICalendarService;
            else if (typeof(T) == typeof(IDateConverterService))
                DateConverterService = implementation as IDateConverterService;


            ServiceLocator.RegisterSingletonInternal(implementation);
        }
    }
}
