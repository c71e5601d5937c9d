using System;
using Dorlavex.SharedModels;
using Shared.DateTimeProvider;

namespace Dorlavex.Query
{
    /// <summary>
    /// The user a query runs as.
    /// </summary>
    public interface IQueryUser : IAppUser, IHasTimeZoneInfo
    {
        new TimeZoneInfo TimeZoneInfo { get; }
    }
}
