/*
 * Exposes only Elapsed of a Stopwatch, read live, so the value keeps changing while the wrapped
 * Stopwatch runs.
 */
using System;
using System.Diagnostics;

namespace Shared.StopwatchReaders
{
    /// <summary>
    /// Gives read-only access to a running System.Diagnostics.Stopwatch.
    /// </summary>
    public class ReadableStopwatch : IStopwatch
    {
        private readonly Stopwatch _stopwatch;

        public ReadableStopwatch(Stopwatch stopwatch)
        {
            // A null stopwatch fails here, at construction, rather than at the first read of
            // Elapsed.
            _stopwatch = stopwatch ?? throw new ArgumentNullException(nameof(stopwatch));
        }

        public TimeSpan Elapsed => _stopwatch.Elapsed;
    }
}
