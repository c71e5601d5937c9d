using System;

namespace Dorlavex.Query
{
    /// <summary>
    /// The user a query runs as.
    /// </summary>
    public interface IQueryUser
    {
        int ID { get; }

        string Username { get; }

        TimeZoneInfo TimeZoneInfo { get; }
    }
}
