/*
 * Runs the budget stream catch-up as one build step. It packs the builder's project, build
 * database name and database ID into a command, passes the command to the builder's catch-up
 * handler, and sets a step summary entry for success or for failure.
 */
using Dorlavex.Master.BFP.BudgetCatchUp;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Models;
using System;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    internal class BudgetCatchUpStep : AbstractBuildStep
    {
        public BudgetCatchUpStep(
            IDatabaseBuilder databaseBuilder,
            IBuildLogger? logs = null,
            Action? checkAndThrowToCancel = null
        ) : base(databaseBuilder, logs, checkAndThrowToCancel) { }

        protected override void ExecuteStepImplementation()
        {
            try
            {
                // The command is filled from the builder when the step runs, so the builder must
                // already hold the project, names and ID at that point.
                var cmd = new BudgetCatchUpCommand
                {
                    BuildProject = DatabaseBuilder.Project,
                    BuildDatabaseName = DatabaseBuilder.BuildDatabaseName,
                    DatabaseID = DatabaseBuilder.DatabaseID,
                };

                DatabaseBuilder.BudgetCatchUpHandler.Handle(cmd);

                StepSummaryLog = new LogEntry(
                    "INFO",
                    "Stream",
                    "{0} taken to catch up Budget stream (create, rename, and delete).");
            }
            catch (Exception ex)
            {
                // The error entry is set before the rethrow, so the failure becomes the step
                // summary and still reaches the caller.
                StepSummaryLog = new LogEntry(
                    "ERROR",
                    "Stream",
                    $"Error performing budget stream catch up.",
                    exception: ex);

                throw;
            }
        }
    }
}
