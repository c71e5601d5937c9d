/*
 * Chooses the pre-build status provider for a sync processing strategy. Default gives a
 * ClassicProcessingPreBuildStatusProvider that takes no dependencies. Every other strategy gives a
 * DeferredProcessingPreBuildStatusProvider built from the detector, build history repository and
 * upload sessions that this factory holds. A new provider is created on each call.
 */
using System.Data.Entity;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.PreProcess;
using Dorlavex.Sync.Processing.Settings;

namespace Dorlavex.Master.Contexts.Database
{
    public class PreBuildStatusProviderFactory : IPreBuildStatusProviderFactory
    {
        private readonly IProcessingTaskInProgressDetector _processingTaskInProgressDetector;
        private readonly IBuildHistoryRepository _buildHistoryRepository;
        private readonly IDbSet<EFUploadSession> _uploadSessions;

        public PreBuildStatusProviderFactory(IProcessingTaskInProgressDetector processingTaskInProgressDetector, IBuildHistoryRepository buildHistoryRepository, IDbSet<EFUploadSession> uploadSessions)
        {
            _processingTaskInProgressDetector = processingTaskInProgressDetector;
            _buildHistoryRepository = buildHistoryRepository;
            _uploadSessions = uploadSessions;
        }

        public IPreBuildStatusProvider CreatePreBuildStatusProvider(SyncProcessingStrategy processingStrategy)
        {
            // Only Default takes the classic path. Any other value, including one added later,
            // gets the deferred provider.
            if (processingStrategy == SyncProcessingStrategy.Default)
            {
                return new ClassicProcessingPreBuildStatusProvider();
            }

            return new DeferredProcessingPreBuildStatusProvider(_processingTaskInProgressDetector, _buildHistoryRepository, _uploadSessions);
        }
    }
}
