/*
 * Cancels work by elapsed time: ThrowIfCancellationRequested throws ExportTimeoutException once
 * Stopwatch reaches ExportTimeout minutes. GetTimeout uses the caller's value or, by default, 5
 * minutes when isMT is true and 60 otherwise.
 */
using Shared.StopwatchReaders;
using Shared.Threading;
using Dorlavex.Controllers.Exceptions;

namespace Dorlavex.Models
{
    public class ExportTimeoutChecker : ICancellationToken
    {
        private const int NonMTExportDefaultTimeout = 60;
        private const int MTExportDefaultTimeout = 5;

        public int ExportTimeout { get; set; }

        public IStopwatch Stopwatch { get; set; }

        public static int GetTimeout(int? possibleTimeout, bool isMT)
        {
            return possibleTimeout ?? (isMT ? MTExportDefaultTimeout : NonMTExportDefaultTimeout);
        }

        public void ThrowIfCancellationRequested()
        {
            if (Stopwatch.Elapsed.TotalMinutes >= ExportTimeout)
            {
                throw new ExportTimeoutException();
            }
        }
    }
}
