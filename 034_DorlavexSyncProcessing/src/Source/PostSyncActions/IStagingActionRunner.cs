/*
 * Runs one staging action for a source against a target source and item, using the given load type
 * configuration.
 */
using Dorlavex.SharedModels.Sync;

namespace Dorlavex.Sync.Processing.Source.PostSyncActions
{
    public interface IStagingActionRunner
    {
        void RunStagingAction(
            int sourceId,
            int actionId,
            string targetSourceName,
            string targetItemName,
            LoadTypeConfigDto loadTypeConfig
        );
    }
}
