/*
 * Exception type that carries a message and the inner exception that caused it.
 */
using System;

namespace MIROVIA.DataAccess.Infra
{
    public class NoMoreSpaceOnDeviceException : Exception
    {
        public NoMoreSpaceOnDeviceException(string c, Exception e) : base(c, e)
        {
        }
    }
}
