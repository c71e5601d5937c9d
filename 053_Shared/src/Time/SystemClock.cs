using System;

namespace Shared.Time
{
    /// <summary>
    /// The machine's clock; <see cref="LocalNow"/> is at the machine's offset.
    /// </summary>
    public class SystemClock : IClock
    {
        public DateTimeOffset UtcNow => DateTimeOffset.UtcNow;
        public virtual DateTimeOffset LocalNow => DateTimeOffset.Now;
    }
}
