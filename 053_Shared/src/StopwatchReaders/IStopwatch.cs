using System;

namespace Shared.StopwatchReaders
{
    /// <summary>
    /// Reads the time elapsed on a stopwatch without being able to start, stop or reset it.
    /// </summary>
    public interface IStopwatch
    {
        TimeSpan Elapsed { get; }
    }
}
