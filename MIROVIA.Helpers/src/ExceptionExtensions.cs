/*
 * Writes the exception to the debug output only while a debugger is attached; otherwise it does
 * nothing.
 */
using System;
using System.Diagnostics;

namespace MIROVIA
{
    public static class ExceptionExtensions
    {
        public static void WriteLineIfDebuggerAttached(this Exception ex)
        {
            if (Debugger.IsAttached)
                Debug.WriteLine(ex);
        }
    }
}
