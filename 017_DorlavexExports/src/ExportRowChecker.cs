/*
 * Throws through an injected cancellation token on every hundredth row of an export, so a long
 * export can be stopped at intervals rather than on each row.
 */
using Dorlavex.Models.ProcessedQueryResult;
using Shared.Threading;

namespace Dorlavex.Exports
{
    public class ExportRowChecker
    {
        public ExportRowChecker(ICancellationToken exportTimeoutChecker)
        {
            ExportTimeoutChecker = exportTimeoutChecker;
        }

        private ICancellationToken ExportTimeoutChecker { get; set; }

        public void ShouldCheckForTimeout(IRow row)
        {
            // A null token turns the check off.
            if (ExportTimeoutChecker == null)
            {
                return;
            }

            // Index is zero-based, so this fires at indices 99, 199 and so on.
            if (row.Index != 0 && (row.Index + 1) % 100 == 0)
            {
                ExportTimeoutChecker.ThrowIfCancellationRequested();
            }
        }
    }
}
