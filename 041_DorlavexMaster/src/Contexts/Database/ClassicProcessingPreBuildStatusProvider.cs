/*
 * Decides whether a database build may start under classic processing by looking only at the
 * project's data pool items. If any item's source status is among the syncing states in the sync
 * constants, the result is SyncPending; otherwise it is Ready, so an empty item list gives Ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Abstractions.DTO;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Shared.DateTimeProvider;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Entities;

namespace Dorlavex.Master.Contexts.Database
{
    internal class ClassicProcessingPreBuildStatusProvider : IPreBuildStatusProvider
    {
        public PreBuildStatus GetPreBuildStatus(EFDatabase database, IEnumerable<DataPoolItem> projectItems, BuildRequestMetadata buildRequestMetadata)
        {
            var moreSyncsComingInTheQueue = projectItems.Any(item => Dorlavex.Constants.Sync.Constants.SourceStatuses.SyncingStates.Contains(item.SourceStatus));
            if (!moreSyncsComingInTheQueue)
            {
                return PreBuildStatus.Ready;
            }
            return PreBuildStatus.SyncPending;
        }
    }
}
