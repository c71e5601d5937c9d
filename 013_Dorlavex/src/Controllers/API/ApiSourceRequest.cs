/*
 * Defines a source request that extends PageRequest with boolean switches, one for each optional
 * piece of source data a caller can ask to have included.
 */
using Shared.Helpers;

namespace Dorlavex.Controllers.API
{
    public class ApiSourceRequest : PageRequest
    {
        /// <summary>
        /// Each switch is a plain bool, so any switch the caller leaves out stays false.
        /// </summary>
        public bool IncludeClientHostname { get; set; }
        public bool IncludeClientVersion { get; set; }
        public bool IncludeIsAPersonalSource { get; set; }
        public bool IncludeIsCurrentUsersPersonalSource { get; set; }
        public bool IncludeItems { get; set; }
        public bool IncludeHasViews { get; set; }
        public bool IncludeItemsCount { get; set; }
        public bool IncludeLastSuccessfulSync { get; set; }
        public bool IncludeLastSuccessfulSyncDuration { get; set; }
        public bool IncludeOwners { get; set; }
        public bool IncludeSolutionNames { get; set; }
        public bool IncludeSyncScriptCounts { get; set; }
    }
}
