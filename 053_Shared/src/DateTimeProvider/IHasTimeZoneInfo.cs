using System;

namespace Shared.DateTimeProvider
{
    /// <summary>
    /// Something (a user) that has a time zone of its own.
    /// </summary>
    public interface IHasTimeZoneInfo
    {
        TimeZoneInfo TimeZoneInfo { get; }
    }
}
