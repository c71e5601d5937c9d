/*
 * Asks the real-time data ingestor to catch up the build database. It then logs how long that took
 * in hours, minutes and seconds. On failure it records an error summary and rethrows.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Shared.Extensions;
using System;
using System.Diagnostics;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{

    internal class RealTimeCatchUpStep : AbstractBuildStep
    {
        #region Public Constructors

        public RealTimeCatchUpStep(IDatabaseBuilder databaseBuilder, IBuildLogger? logs = null, Action? checkAndThrowToCancel = null)
            : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
        }

        #endregion Public Constructors

        #region Protected Methods

        protected override void ExecuteStepImplementation()
        {
            try
            {
                var timer = Stopwatch.StartNew();
                DatabaseBuilder.SyncItemContext.RealTimeDataIngestor.CatchUpDatabase(DatabaseBuilder.BuildDatabaseName, DatabaseBuilder);
                // The timing is logged directly through DefaultLogs rather than stored as the step
                // summary.
                this.DefaultLogs.Log(new LogEntry("INFO", "RealTime", $"{timer.Elapsed.ToHHMMSS()} taken to catch up Real time."), true);
            }
            catch (Exception ex)
            {
                this.StepSummaryLog = new LogEntry("ERROR", "RealTime", "Error performing real time data catch up.", exception: ex);
                throw;
            }
        }

        #endregion Protected Methods
    }
}
