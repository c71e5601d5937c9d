/*
 * Shrinks the build database with the builder's command timeout and logs the time taken. On
 * failure it records an error summary and rethrows.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Shared.Extensions;
using System;
using System.Diagnostics;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{

    internal class ShrinkDatabaseStep : AbstractBuildStep
    {
        #region Public Constructors

        public ShrinkDatabaseStep(IDatabaseBuilder databaseBuilder, IBuildLogger? logs = null, Action? checkAndThrowToCancel = null)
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
                var databaseBuilder = DatabaseBuilder;
                databaseBuilder.BuildDbConnection.DatabaseShrink(databaseBuilder.BuildDatabaseName, DatabaseBuilder.SqlCommandTimeoutTimeSpan);
                // The timing goes straight to DefaultLogs rather than being stored as the step
                // summary.
                this.DefaultLogs.Log(new LogEntry("INFO", "Database", $"{timer.Elapsed.ToHHMMSS()} taken to shrink build database."), true);
            }
            catch (Exception ex)
            {
                this.StepSummaryLog = new LogEntry("ERROR", "Database", "Error shrinking the database.", exception: ex);
                throw;
            }
        }

        #endregion Protected Methods
    }
}
