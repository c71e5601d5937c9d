/*
 * Runs the source's enabled post-sync scripts in Sequence order, skipping staging sources and
 * scripts with blank SQL. A script with a staging item template goes to the staging action runner
 * along with its target source, item and load-type configuration. Any other script has its
 * placeholders resolved and runs as SQL on a read-committed sync connection, with server info
 * messages captured as output. Every attempted run, whether it succeeds or fails, publishes a
 * PostSyncScriptExecutedEvent and saves a SyncScriptLog. The first failure is wrapped and
 * rethrown, which stops the remaining scripts.
 */
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Master.Abstractions.SyncScript;
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.DataLoad.Logging;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Logging;
using Dorlavex.Sync.Server.MappingExtensions;
using Shared.EF.Context;
using Shared.EventBus;
using Shared.Extensions;
using Shared.Sql.Connection;
using System;
using System.Data.Entity;
using System.Linq;
using System.Text;
using Dorlavex.Sync.Processing.Events;
using Dorlavex.Sync.Processing.Source.PostSyncActions;
using Shared.Job;

namespace Dorlavex.Sync.Processing.Source.Steps
{
    internal class ExecutePostSyncScriptsStep : Step
    {
        public ExecutePostSyncScriptsStep(
            IIsolatedReadCommittedSyncSqlConnectionFactory syncSqlConnectionFactory,
            EFSource source,
            ISyncDbContext dbContext,
            IDbSet<SyncScriptLog> syncScriptLogs,
            IEventBus eventBus,
            ICoreDatabasePlaceholderResolver coreDatabasePlaceholderResolver,
            Lazy<IStagingActionRunner> stagingActionRunner)
            : base(LogType.Processing)
        {
            SyncSqlConnectionFactory = syncSqlConnectionFactory;
            Source = source;
            DbContext = dbContext;
            SyncScriptLogs = syncScriptLogs;
            EventBus = eventBus;
            CoreDatabasePlaceholderResolver = coreDatabasePlaceholderResolver;
            StagingActionRunner = stagingActionRunner;
        }

        public override string Identifier { get; } = nameof(ExecutePostSyncScriptsStep);

        private IIsolatedReadCommittedSyncSqlConnectionFactory SyncSqlConnectionFactory { get; }
        private EFSource Source { get; }
        private ISyncDbContext DbContext { get; }
        private IDbSet<SyncScriptLog> SyncScriptLogs { get; }
        private IEventBus EventBus { get; }
        private ICoreDatabasePlaceholderResolver CoreDatabasePlaceholderResolver { get; }
        /// <summary>
        /// Lazy, so the runner is only created when a script with a staging item template is
        /// reached.
        /// </summary>
        private Lazy<IStagingActionRunner> StagingActionRunner { get; }

        protected override void StepImplementation()
        {
            // Staging sources end the step here: no scripts run, no events are published and no
            // logs are written.
            if (Source.IsStagingSource)
            {
                return;
            }

            foreach (var postSyncScript in Source.SyncScripts.Where(ss => ss.IsEnabled).OrderBy(ss => ss.Sequence).ToList()) //ToList() required in order to split logging and diagnostics between individual sync scripts.
            {
                if (string.IsNullOrWhiteSpace(postSyncScript.SQL))
                {
                    // Blank scripts are skipped before the start log, so they get no SyncScriptLog
                    // and no event.
                    continue;
                }
                SyncScriptStartLogger.Log(postSyncScript.ID, SyncScriptTrigger.SourceProcessing);
                var start = DateTime.UtcNow;
                var builder = new StringBuilder();
                // Stays "Success" unless the catch block changes it; the finally block copies it
                // into the log record.
                var result = "Success";

                try
                {
                    // SingleOrDefault throws when a script has more than one template; that
                    // exception goes through the catch like any other failure. A null collection
                    // yields null instead.
                    var stagingItemTemplate = postSyncScript.StagingItemTemplate?.SingleOrDefault();
                    if (stagingItemTemplate != null)
                    {
                        var targetSourceName = stagingItemTemplate.TargetSourceName;
                        var targetItemName = stagingItemTemplate.TargetItemName;
                        var loadTypeConfigDto = stagingItemTemplate.GetLoadTypeConfigDto();

                        StagingActionRunner.Value.RunStagingAction(
                            postSyncScript.SourceID,
                            postSyncScript.ID,
                            targetSourceName,
                            targetItemName,
                            loadTypeConfigDto);
                    }
                    else
                    {
                        using (var connection = SyncSqlConnectionFactory.CreateSqlConnection())
                        {
                            //Explicitly drop the preview table if it exists, to prevent sporadic state when running sync scripts for real.
                            //(The preview table may still exist if the last preview failed in an unexpected way
                            // that did not trigger cleanup, e.g. exit with a non-managed code)
                            connection.DropPreviewTable(postSyncScript);

                            string sql = CoreDatabasePlaceholderResolver.GetPlaceholderResolvedString(postSyncScript.SQL);
                            // Server info messages are appended to builder, which becomes the log
                            // Output; the script is given up to 3600 seconds (one hour) to run.
                            connection.SetInfoMessageRedirect(builder);
                            connection.ExecuteScript(sql, TimeSpan.FromSeconds(3600));
                        }
                    }
                }
                catch (Exception e)
                {
                    result = "Error";
                    builder.AppendLine();
                    // The error message is appended after any info output already captured, so the
                    // saved Output holds both.
                    builder.AppendLine(e.GetMessage());

                    // Rethrowing leaves the foreach, so later scripts do not run, although finally
                    // still records this one.
                    throw new SyncScriptExecutionException(
                        $"An error occurred while running the sync script '{postSyncScript.Name}' "
                        + $"for sync source '{Source.Name}'.", e);
                }
                finally
                {
                    var end = DateTime.UtcNow;
                    // Whole seconds, rounded by Convert.ToInt32; for example, 2.6 seconds becomes
                    // 3.
                    var duration = Convert.ToInt32((end - start).TotalSeconds);
                    
                    EventBus.Notify<PostSyncScriptExecutedEvent>(new PostSyncScriptExecutedEvent());

                    var log = new SyncScriptLog
                    {
                        SyncScriptID = postSyncScript.ID,
                        Start = start,
                        End = end,
                        Duration = duration,
                        Result = result,
                        Output = builder.ToString()
                    };

                    SyncScriptLogs.Add(log);
                    // Saved once per script, so earlier scripts' logs are already persisted if a
                    // later script fails.
                    DbContext.SaveChanges();
                }
            }
        }
    }
}
