using System;

namespace MIROVIA.DataAccess.Infra.Exceptions
{
    /// <summary>An answer that could not be read; TargetUrl is the URL that gave it.</summary>
    public class DeserializationException : Exception
    {
        public DeserializationException(string message, string targetUrl, Exception innerException) : base(message, innerException)
        {
            TargetUrl = targetUrl;
        }

        public string TargetUrl { get; }
    }
}
