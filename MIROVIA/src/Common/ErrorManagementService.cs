/*
 * Filters and reports exceptions to the analytics service through one extension method that checks
 * a fixed order of cases. Aggregate exceptions are split and each inner exception is handled on
 * its own. Cancellations and one host-resolution HResult are dropped silently. Known network,
 * Trakt, not-found and image-download failures are sent only as short analytics actions tagged
 * with category and action. Every other exception is sent both as an action carrying the full text
 * and stack trace and as an exception report with extra data.
 */
using System;
using System.Net.Http;
using MIROVIA.Core;
using MIROVIA.Core.Infra;
using MIROVIA.Core.ViewModels;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Infra.Exceptions;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;

namespace MIROVIA.Common
{
    public static class ErrorManagementService
    {
        /// <summary>
        /// Filled lazily from the service locator on the first full report and reused after that.
        /// </summary>
        static IAnalyticsService _analyticsService;

        public static void RecordExceptionForAnalytic(this Exception exception, string category, string action)
        {
            // Each inner exception goes through the whole filter, so one aggregate can produce
            // several reports, or none.
            if (exception is AggregateException ae)
            {
                foreach (var exc in ae.InnerExceptions)
                    RecordExceptionForAnalytic(exc, category, action);

                return;
            }

            if (exception.HResult == -2147012889)
            {
                // Unable to resolve host "api.trakt.tv": No address associated with hostname
                return;
            }

            // From here on, a match sends only the exception kind and the "[category::action]"
            // tag, with no stack trace, and stops.
            if (exception is TraktNotAvailableException)
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("TraktNotAvailableException", $"[{category}::{action}] ");
                return;
            }

            if (exception is OperationCanceledException)
                return;

            if (exception is NotFoundException)
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("NotFoundException", $"[{category}::{action}] ");
                return;
            }

            if (exception is HttpRequestException)
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("HttpRequestException", $"[{category}::{action}] ");
                return;
            }

            // ToString includes the message, the stack and inner exceptions, so these substring
            // checks also match text buried in a wrapped inner exception.
            var extra = exception.ToString();
            if (extra.IndexOf("Square.Picasso.DownloaderResponseException") != -1 ||
                extra.IndexOf("fanart.tv") != -1 ||
                extra.IndexOf("The request was aborted: The request was canceled") != -1 ||
                extra.IndexOf("Java.IO.IOException: SSL handshake timed out") != -1 ||
                extra.IndexOf("Java.IO.IOException: connect timed") != -1 ||
                extra.IndexOf("Java.IO.IOException: Failed to decode stream") != -1 ||
                extra.IndexOf("Java.IO.IOException: Unable to resolve host") != -1 ||
                extra.IndexOf("Java.IO.IOException: Cannot reset at") != -1 ||
                extra.IndexOf("Java.IO.IOException: recvfrom failed: EINTR (Interrupted system call)") != -1 ||
                extra.IndexOf("Java.IO.IOException: stream") != -1 ||
                extra.IndexOf("Java.IO.IOException: stream") != -1 ||
                extra.IndexOf("Java.IO.IOException: timeout at") != -1 ||
                extra.IndexOf("Java.IO.IOException: HTTP 403") != -1 ||
                extra.IndexOf("Java.IO.IOException: HTTP 500") != -1
            )
            {
                // Every matched substring is reported under this single action name, whatever the
                // exception type.
                ServiceLocatorMirovia.AnalyticsService.SendAction("PicassoException", $"[{category}::{action}] ");
                return;
            }

            if (exception is NotAuthorizedByTraktException)
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("NotAuthorizedByTraktException", $"[{category}::{action}] ");
                return;
            }

            // Only a DeserializationException supplies a URL; every other exception reports an
            // empty string.
            var url = exception is DeserializationException ex2 ? ex2.TargetUrl : string.Empty;
            // For example, category "Shows" and action "Load" give "[Shows::Load] <full text> / ST
            // : <stack>".
            extra = $"[{category}::{action}] {extra} / ST : {exception.StackTrace}";

            // The action is sent through the locator directly, before and apart from the cached
            // service used for the exception report below.
            ServiceLocatorMirovia.AnalyticsService.SendAction("ErrorManagementService", extra);

            // Any failure while reporting is swallowed, so recording an error never throws back
            // into the caller.
            try
            {
                if (_analyticsService == null)
                    _analyticsService = ServiceLocatorMirovia.AnalyticsService;

                _analyticsService?.SendException(exception, new System.Collections.Generic.Dictionary<string, string>
                {
                    { "extra", extra },
                    { "url", url },
                });
            }
            catch
            {

            }
        }
    }
}
