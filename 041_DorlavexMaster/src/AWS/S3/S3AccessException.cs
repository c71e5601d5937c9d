using System;

namespace Dorlavex.Master.AWS.S3
{
    /// <summary>
    /// A request to S3 failed (after any retries); the S3 error is the inner exception.
    /// </summary>
    public class S3AccessException : Exception
    {
        public S3AccessException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
