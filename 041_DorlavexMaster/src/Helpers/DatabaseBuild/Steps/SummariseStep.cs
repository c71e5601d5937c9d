/*
 * Runs the summarisation phase of the build by passing the project, build connection and builder
 * settings to a Summariser and calling Run. Progress messages from the summariser are written as
 * INFO entries; a failure records an ERROR and rethrows, while success records the elapsed time.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    [ExcludeFromCodeCoverage]
    internal class SummariseStep : AbstractBuildStep
    {
        public SummariseStep(
            IDatabaseBuilder databaseBuilder,
            IBuildLogger logs = null,
            Action checkAndThrowToCancel = null) : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
        }

        protected override void ExecuteStepImplementation()
        {
            // The timer starts before the Summariser is built, so the reported time covers its
            // construction as well as Run.
            var summaryTimer = Stopwatch.StartNew();
            try
            {
                // Each progress message passed to this action is logged immediately under the
                // Summary category.
                Action<string> infoAction = message => DefaultLogs.Log(new LogEntry("INFO", "Summary", message), true);
                var summarise = new Summariser(
                    DatabaseBuilder.Project,
                    DatabaseBuilder.BuildDbConnection,
                    DatabaseBuilder.BuildInitiationTimeInSuperUserTz,
                    DatabaseBuilder.GetCancellationToken(),
                    infoAction,
                    DatabaseBuilder.SqlCommandTimeoutTimeSpan,
                    DatabaseBuilder.RealTimeItemsManager.HasRealTimeSyncItems,
                    DatabaseBuilder.IsFinanceDatabase,
                    DatabaseBuilder.IsBFLicenced,
                    DatabaseBuilder.DatabaseFeatures);

                summarise.Run();
            }
            catch (Exception ex)
            {
                StepSummaryLog = new LogEntry("ERROR", "Summary", "Summarising has failed.", exception: ex);

                throw;
            }

            StepSummaryLog = new LogEntry("BUILD", "Summary", "{0} taken to complete summarisation.", duration: summaryTimer.Elapsed);
        }
    }
}
