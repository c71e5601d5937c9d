/*
 * Builds an IPreProcessingCheck for items or for sources. It takes the entity set, its processing
 * task set, a detector for databases building that entity, and a clock. The caller supplies every
 * dependency.
 */
using Dorlavex.Sync.Entities;
using Shared.DateTimeProvider;
using System.Data.Entity;

namespace Dorlavex.Sync.Processing.PreProcess
{
    public interface IPreProcessingCheckFactory
    {
        IPreProcessingCheck CreateForItem(
            IDbSet<EFItem> items,
            IDbSet<EFItemProcessingTask> itemProcessingTasks,
            IDatabaseBuildingForEntityDetector<EFItem> databaseIsBuildingForSyncItemDetector,
            IDateTimeProvider dateTimeProvider
        );

        IPreProcessingCheck CreateForSource(
            IDbSet<EFSource> sources,
            IDbSet<EFSourceProcessingTask> sourceProcessingTasks,
            IDatabaseBuildingForEntityDetector<EFSource> databaseBuildingForSyncSourceDetector,
            IDateTimeProvider dateTimeProvider
        );
    }
}
