/*
 * Exposes the service's log entries as a list of LogEntryDto.
 */
using System.Collections.Generic;
using Dorlavex.Sync.CrossRuntime.WebApi;

namespace Dorlavex.Sync.Client
{
    public interface IServiceLogsProvider
    {
        List<LogEntryDto> LogEntries { get; }
    }
}
