using System;

namespace Dorlavex.Sync.Client.ColumnInfoDetection.DbColumnResolution
{
    /// <summary>
    /// Exception which occurs if identifying columns in a query fails.
    /// </summary>
    public class ColumnResolutionFailedException : Exception
    {
        /// <summary>
        /// Used when an underlying database error is being wrapped.
        /// </summary>
        public ColumnResolutionFailedException(string message, Exception innerException) : base(message, innerException)
        {

        }

        public ColumnResolutionFailedException(string message) : base(message)
        {

        }
    }
}
