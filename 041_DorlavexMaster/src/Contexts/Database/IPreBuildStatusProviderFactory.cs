/*
 * Produces an IPreBuildStatusProvider that is chosen by the given SyncProcessingStrategy.
 */
using Dorlavex.Sync.Processing.Settings;

namespace Dorlavex.Master.Contexts.Database {
    public interface IPreBuildStatusProviderFactory {
        IPreBuildStatusProvider CreatePreBuildStatusProvider(SyncProcessingStrategy processingStrategy);
    }
}
