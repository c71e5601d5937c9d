using System;

namespace Shared.Time
{
    public interface IClock
    {
        DateTimeOffset UtcNow { get; }

        /// <summary>
        /// Now, at the clock's own offset.
        /// </summary>
        DateTimeOffset LocalNow { get; }
    }
}
