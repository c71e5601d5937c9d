/*
 * Creates the data item views for the build. It first sets data item build properties on the
 * project from the build start time, sync item context and build connection. It then builds sync
 * item usages across all dimensions and streams and passes them to the view manager. When a
 * materialisation duration has been recorded, it also logs that duration.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.DataItem;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Models;
using System;
using Shared.Extensions;


namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    internal class DataItemsViewsStep : AbstractBuildStep
    {
        private IDataItemViewManager DataItemViewManager { get; }
        private DatabaseBuildTimings DatabaseBuildTimings { get; }
        /// <summary>
        /// Builder is the same object given to the base class, and BuildLogger holds the logs
        /// argument.
        /// </summary>
        private IDatabaseBuilder Builder { get; }
        private IBuildLogger BuildLogger { get; }

        public DataItemsViewsStep(
            IDatabaseBuilder databaseBuilder,
            IDataItemViewManager dataItemViewManager,
            DatabaseBuildTimings databaseBuildTimings,
            IBuildLogger? logs = null,
            Action? checkAndThrowToCancel = null
        ) : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
            this.DataItemViewManager = dataItemViewManager;
            this.DatabaseBuildTimings = databaseBuildTimings;
            this.Builder = databaseBuilder;
            this.BuildLogger = logs;
        }


        protected override void ExecuteStepImplementation()
        {
            try
            {
                // Runs before the usages are built, so the project carries these properties when
                // the views are created from it.
                Builder.Project.SetDataItemBuildProperties(
                    Builder.BuildInitiationTimeInSuperUserTz,
                    Builder.SyncItemContext,
                    Builder.BuildDbConnection);

                var syncItemUsageFactory = new SyncItemUsageFactory(Builder.SyncItemContext);
                var syncItemUsages = syncItemUsageFactory.CreateAllSyncItemUsage(Builder.Project.Dimensions, Builder.Project.Streams);
                DataItemViewManager.CreateViews(syncItemUsages);

                // The duration is read from the shared timings object; nothing is logged when it
                // has no value.
                if (DatabaseBuildTimings.MaterialisationDuration.HasValue)
                {
                    BuildLogger.Log(new LogEntry("BUILD", "Materialisation", $@"{DatabaseBuildTimings.MaterialisationDuration.GetValueOrThrow().ToHHMMSS()} taken to perform materialisation."));
                }
            }
            catch (Exception ex)
            {
                // This step logs the error through the logger directly instead of setting a step
                // summary, then rethrows.
                BuildLogger.Log(new LogEntry("ERROR", "Data Item", "Failed to create the validation view.", exception: ex));
                throw;
            }
        }
    }
}
