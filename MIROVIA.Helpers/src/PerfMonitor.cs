/*
 * Times a named operation with a stopwatch that starts on construction and stops on dispose.
 * TraceSinceLast reads the milliseconds elapsed since the previous trace, or since construction
 * for the first, and makes the current time the new reference point.
 */
using System.Diagnostics;

namespace MIROVIA.Helpers
{
    public class PerfMonitor : System.IDisposable
    {
        readonly string _name;
        internal readonly Stopwatch StopWatch;
        long _lastTrace;

        public PerfMonitor(string name)
        {
            _name = name;
            StopWatch = new();
            StopWatch.Start();
        }

        public void TraceSinceLast(string traceName)
        {
            var now = StopWatch.ElapsedMilliseconds;
            var ret = now - _lastTrace;
            _lastTrace = now;
        }

        public void Dispose()
        {
            StopWatch.Stop();
        }
    }
}
