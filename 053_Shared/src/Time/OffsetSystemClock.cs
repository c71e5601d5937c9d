using System;

namespace Shared.Time
{
    /// <summary>
    /// The machine's clock, with <see cref="LocalNow"/> at a fixed offset (e.g. a user's time zone
    /// at the start of a build).
    /// </summary>
    public class OffsetSystemClock : SystemClock
    {
        public OffsetSystemClock(TimeSpan offset)
        {
            Offset = offset;
        }

        public TimeSpan Offset { get; }

        public override DateTimeOffset LocalNow => UtcNow.ToOffset(Offset);
    }
}
