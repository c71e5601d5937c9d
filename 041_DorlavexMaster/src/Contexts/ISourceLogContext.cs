/*
 * Reports whether any source log started between two timestamps.
 */
using System;

namespace Dorlavex.Master.Contexts
{
    public interface ISourceLogContext
    {
        bool HasAnyStartedInTimeRange(DateTimeOffset rangeStart, DateTimeOffset rangeEnd);
    }
}
