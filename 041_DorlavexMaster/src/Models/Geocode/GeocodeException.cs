using System;

namespace Dorlavex.Master.Models.Geocode
{
    /// <summary>
    /// A geocoding lookup that failed. A fatal failure (the key is refused, the quota is spent or the
    /// service cannot be reached) means further lookups would fail too; any other failure concerns
    /// this address only.
    /// </summary>
    public class GeocodeException : Exception
    {
        public GeocodeException(string address, string status, string message, bool isFatal, Exception innerException = null)
            : base(message, innerException)
        {
            Address = address;
            Status = status;
            IsFatal = isFatal;
        }

        public string Address { get; }

        /// <summary>
        /// The status the service answered with, e.g. "ZERO_RESULTS" or "OVER_QUERY_LIMIT"; null
        /// when no answer came.
        /// </summary>
        public string Status { get; }

        public bool IsFatal { get; }

        /// <summary>
        /// One line for the error log, e.g. "OVER_QUERY_LIMIT (fatal): 1 High St, London: You have exceeded your quota".
        /// </summary>
        public string ToLogEntry()
        {
            return $"{Status ?? "NO_RESPONSE"}{(IsFatal ? " (fatal)" : string.Empty)}: {Address}: {Message}";
        }
    }
}
