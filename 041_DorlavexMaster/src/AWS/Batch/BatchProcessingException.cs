/*
 * Exception thrown by the Batch facade for each failed call, carrying the original failure as its
 * inner exception.
 */
using System;

namespace Dorlavex.Master.AWS.Batch
{
    public class BatchProcessingException : Exception
    {
        public BatchProcessingException(string message)
                    : base(message)
        {
        }

        public BatchProcessingException(string message, Exception innerException)
                    : base(message, innerException)
        {
        }
    }
}
