/*
 * Records a query request and its elapsed milliseconds. It is timestamped at construction with
 * DateTime.UtcNow directly rather than through a provider.
 */
using Shared.Logging.Entry;
using System;

namespace Dorlavex.Query.Logging
{
        public class InfoEntry : ILogEntry
    {
        public InfoEntry(IQueryRequest queryRequest, int elapsedTimeMilli)
        {
            QueryRequest = queryRequest;
            LogDateTime = DateTime.UtcNow;
            ElapsedTimeMilli = elapsedTimeMilli;
        }

        /// <inheritdoc/>
        public DateTime LogDateTime { get; }

        public int ElapsedTimeMilli { get; }

        public IQueryRequest QueryRequest { get; }
    }
}
