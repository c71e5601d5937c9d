/*
 * Exception thrown by the Lambda facade for function errors, non-2xx status codes and other failed
 * invokes, with the cause attached when there is one.
 */
using System;

namespace Dorlavex.Master.AWS.Lambda
{
    public class LambdaInvocationException : Exception
    {
        public LambdaInvocationException(string message)
                    : base(message)
        {
        }

        public LambdaInvocationException(string message, Exception innerException)
                    : base(message, innerException)
        {
        }
    }
}
