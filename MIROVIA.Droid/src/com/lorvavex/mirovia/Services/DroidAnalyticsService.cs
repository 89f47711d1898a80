/*
 * Forwards exceptions, user actions and page views to Firebase (Crashlytics and Analytics) and App
 * Center (Crashes and Analytics). Each method first checks the local telemetry opt-out setting and
 * does nothing when it is set. Exceptions go to both back ends in separate try blocks, so a throw
 * while reporting to the first does not stop the second.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Firebase.Analytics;
using Firebase.Crashlytics;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MIROVIA;
using MIROVIA.Core.Common;
using MIROVIA.Core.Infra;
using AppAndroid = Android.App.Application;
using JavaThrowable = Java.Lang.Throwable;

namespace com.lorvavex.mirovia.Services
{
    public class DroidAnalyticsService : IAnalyticsService
    {
        /// <summary>
        /// This empty property map is sent with every App Center event, and nothing in this class
        /// adds to it.
        /// </summary>
        private readonly IDictionary<string, string> _properties = new Dictionary<string, string>();

        public void SendException(Exception e, IDictionary<string, string> extraInfo)
        {
            try
            {
                if (LocalSettingsService.Instance.Analytics_DisableTelemetry)
                {
                    return;
                }

                FirebaseCrashlytics.Instance.RecordException(JavaThrowable.FromException(e));
            }
            catch (Exception exception)
            {
                exception.WriteLineIfDebuggerAttached();
            }

            try
            {
                // Execution reaches this point when telemetry was enabled at the first check, or
                // when the first block threw, including a throw from reading the setting itself.
                if (LocalSettingsService.Instance.Analytics_DisableTelemetry)
                {
                    return;
                }

                Crashes.TrackError(e, extraInfo);
            }
            catch (Exception exception)
            {
                exception.WriteLineIfDebuggerAttached();
            }
        }

        public void SendAction(string category, string action)
        {
            if (LocalSettingsService.Instance.Analytics_DisableTelemetry)
            {
                return;
            }

            var bundle = new Bundle();
            bundle.PutString("item_name", action);
            bundle.PutString("value", action);
            bundle.PutString("actionName", action);

            FirebaseAnalytics analytics = FirebaseAnalytics.GetInstance(AppAndroid.Context);
            // Spaces in Firebase event names become underscores, so category "Show Details" is
            // logged as "Show_Details". The action is stored under three bundle keys.
            analytics.LogEvent(category?.Replace(" ", "_"), bundle);

            Analytics.TrackEvent($"[{category}] {action}", _properties);
        }

        public void SendView(string view)
        {
            if (LocalSettingsService.Instance.Analytics_DisableTelemetry)
            {
                return;
            }

            Analytics.TrackEvent($"[PageView] {view}", _properties);
        }
    }
}
