/*
 * Exception type that can be raised with a message alone or wrapping a causing exception.
 */
using System;

namespace MIROVIA.DataAccess.Infra
{
    public class NotAuthorizedByTraktException : Exception
    {
        public NotAuthorizedByTraktException(string c) : base(c)
        {
        }

        /// <summary>
        /// Preserves the caught exception as InnerException.
        /// </summary>
        public NotAuthorizedByTraktException(string c, Exception e) : base(c, e)
        {
        }
    }
}
