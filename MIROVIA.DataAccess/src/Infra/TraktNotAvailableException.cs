/*
 * Exception type raised with a message, optionally wrapping the exception that caused it.
 */
using System;

namespace MIROVIA.DataAccess.Infra
{
    public class TraktNotAvailableException : Exception
    {
        public TraktNotAvailableException(string c) : base(c)
        {
        }

        /// <summary>
        /// Passes both to the base, keeping the cause's stack trace.
        /// </summary>
        public TraktNotAvailableException(string c, Exception e) : base(c, e)
        {
        }
    }
}
