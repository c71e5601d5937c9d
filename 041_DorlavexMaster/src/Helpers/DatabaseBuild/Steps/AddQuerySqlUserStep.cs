/*
 * Grants database access to the configured query SQL user through
 * CurrentConnectionUserSetUpService on the build connection, and records the outcome as the step
 * summary. SQL failures become a warning and the build continues; other failures stop it.
 */
using System;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Helpers.Installation;
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    internal class AddQuerySqlUserStep : AbstractBuildStep
    {
        internal AddQuerySqlUserStep(IDatabaseBuilder databaseBuilder, IBuildLogger logs = null, Action checkAndThrowToCancel = null) : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
        }

        protected override void ExecuteStepImplementation()
        {
            // Apply permissions to query SQL user
            if (!string.IsNullOrWhiteSpace(DatabaseBuilder.QuerySqlUserUsername))
            {
                try
                {
                    CurrentConnectionUserSetUpService currentConnectionUserSetup =
                        new CurrentConnectionUserSetUpService(DatabaseBuilder.BuildDbConnection);
                    currentConnectionUserSetup.CreateUser(DatabaseBuilder.QuerySqlUserUsername, true);

                    StepSummaryLog = new LogEntry("INFO", "Database", $"Permissions granted for query SQL user {DatabaseBuilder.QuerySqlUserUsername} post build process.");
                }
                catch (SqlExecutionException e)
                {
                    // A SqlExecutionException ends the step normally with only a WARNING summary,
                    // so the build carries on.
                    StepSummaryLog = new LogEntry("WARNING", "Database", $"Failed to grant permission for query SQL user {DatabaseBuilder.QuerySqlUserUsername} post build process.", exception: e);
                }
                catch (Exception e)
                {
                    // Any other error is rethrown with the username in its message, and the base
                    // class then wraps it in a StepException. This path sets no summary.
                    throw new Exception("Giving access to " + DatabaseBuilder.QuerySqlUserUsername + " has failed.", e);
                }
            }
            else
            {
                // With no username the step does nothing and sets no summary, so only this NLog
                // debug line records it.
                Logger.Debug("No query SQL user specified.");
            }
        }

        private static readonly NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
