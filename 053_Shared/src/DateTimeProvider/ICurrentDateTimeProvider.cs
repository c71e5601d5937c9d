using System;

namespace Shared.DateTimeProvider
{
    /// <summary>
    /// "Now" as seen by one user (in the user's time zone).
    /// </summary>
    public interface ICurrentDateTimeProvider
    {
        DateTime DateTimeNow { get; }
    }
}
