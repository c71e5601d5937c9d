/*
 * Runs one SQL command as a build step over the builder's connection, using the builder's
 * cancellation token and command timeout; a blank command makes the step a no-op.
 */
using System;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    internal class AdaptiveIndexCommandStep : AbstractBuildStep
    {
        public AdaptiveIndexCommandStep(string command, IDatabaseBuilder databaseBuilder, IBuildLogger logs = null, Action checkAndThrowToCancel = null) : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
            Command = command;
        }

        private string Command { get; }

        protected override void ExecuteStepImplementation()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(Command)) {
		            DatabaseBuilder.BuildDbConnection.ExecuteSqlCommand(Command, DatabaseBuilder.GetCancellationToken(), DatabaseBuilder.SqlCommandTimeoutTimeSpan);
                }
            }
            catch (Exception e)
            {
                // On failure the ERROR summary keeps the command text, then the exception is
                // rethrown, so the base class wraps it and PostExecute logs this summary.
                StepSummaryLog = new LogEntry("ERROR", "Indexing",
                    "Failed to run adaptive index command." + Environment.NewLine + Command, exception: e);
                throw;
            }
        }
    }
}
