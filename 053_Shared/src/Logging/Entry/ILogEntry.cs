using System;

namespace Shared.Logging.Entry
{
    /// <summary>
    /// Something written to a log destination, stamped with when it happened (UTC).
    /// </summary>
    public interface ILogEntry
    {
        DateTime LogDateTime { get; }
    }
}
