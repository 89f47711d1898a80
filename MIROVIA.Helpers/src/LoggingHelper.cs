using System;
using System.Diagnostics;

namespace MIROVIA.Helpers
{
    public static class LoggingHelper
    {
        /// <summary>Logs an exception that the app goes on after, with what it was doing.</summary>
        public static void StoreLog(Exception ex, params object[] details)
            => Trace.WriteLine($"{string.Join(" ", details)}: {ex}");
    }
}
