/*
 * Manages sync scripts, which are named SQL steps or staging actions that belong to a sync source
 * and run in the order of a per-source Sequence number starting at 1. Create, Update, Delete and
 * the promote/demote methods keep that numbering in order and refuse to change sources linked to a
 * solution. ExecuteForSource runs each enabled script in order, and every run, failed or not,
 * leaves a SyncScriptLog row and sets a post-script build flag. Previews are a separate path:
 * ExecutePreview starts a job, and GetPreviewResults reads that job's result table only once the
 * job is complete and its job ID still matches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using CSharpFunctionalExtensions;
using NLog;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Master.Abstractions.SyncScript;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Contexts.Solutions;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Helpers.CodeExecution;
using Dorlavex.Master.Helpers.Job;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.SyncSources;
using Dorlavex.Models;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.SharedModels;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Logging;
using Dorlavex.Sync.Processing.Source.PostSyncActions;
using Dorlavex.Sync.Server.MappingExtensions;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Sql.Connection;
using Shared.Validation;
using Vogen;

namespace Dorlavex.Master.Contexts
{
    public class SyncScriptContext : EntityContext<SyncScript, EFSyncScript>, ISyncScriptContext
    {
        public SyncScriptContext(
            ISyncEntities syncEntities, IAuthorisationRequestor authorisationUser,
            IDatabaseBuildFlagManager databaseBuildFlagManager, ISystemSettingRepository systemSettingsRepository,
            ISyncSqlConnectionCache syncSqlConnectionCache, IIsolatedReadCommittedSyncSqlConnectionFactory syncSqlConnectionFactory,
            ISyncSourceRepository syncSourceRepository, ICoreDatabasePlaceholderResolver coreDatabasePlaceholderResolver,
            ISolutionsRepository solutionsRepository, Lazy<IStagingActionRunner> stagingActionRunner)
            : base(syncEntities)
        {
            DatabaseBuildFlagManager = databaseBuildFlagManager;
            SystemSettingsRepository = systemSettingsRepository;
            AuthorisationRequestor = authorisationUser;
            SyncEntities = syncEntities;
            SyncSqlConnectionCache = syncSqlConnectionCache;
            SyncSqlConnectionFactory = syncSqlConnectionFactory;
            SyncSourceRepository = syncSourceRepository;
            CoreDatabasePlaceholderResolver = coreDatabasePlaceholderResolver;
            SolutionsRepository = solutionsRepository;
            StagingActionRunner = stagingActionRunner;
        }

        /// <summary>
        /// One logger shared by all instances; it is used only to record preview failures, which
        /// ExecutePreview does not rethrow.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private IDatabaseBuildFlagManager DatabaseBuildFlagManager { get; }
        private ISystemSettingRepository SystemSettingsRepository { get; }
        private ISyncEntities SyncEntities { get; }
        private ISyncSqlConnectionCache SyncSqlConnectionCache { get; }
        private IIsolatedReadCommittedSyncSqlConnectionFactory SyncSqlConnectionFactory { get; }
        private ISyncSourceRepository SyncSourceRepository { get; }
        private ICoreDatabasePlaceholderResolver CoreDatabasePlaceholderResolver { get; }
        private ISolutionsRepository SolutionsRepository { get; }
        /// <summary>
        /// The runner is resolved lazily, through .Value, and only when ExecuteForSource reaches a
        /// script that has a staging item template.
        /// </summary>
        private Lazy<IStagingActionRunner> StagingActionRunner { get; }

        // These reserved names are for staging items
        private static readonly Regex s_stagingViewRegex = new Regex(@"^StagingView_Script_([0-9]+)$", RegexOptions.Compiled);

        /// <summary>
        /// Steps run in order: authorise, stamp the time, validate, then check the solution lock
        /// before giving the script the next free sequence, which puts it last. The ID generated by
        /// SaveChanges is copied back into the caller's model.
        /// </summary>
        public void Create(SyncScript model)
        {
            AuthorisationRequestor.AuthoriseSuperuser();
            model.ModifiedOn = DateTime.UtcNow;
            Validate(model);
            ValidateIsNotFromSolutionSource(model.SourceID);
            model.Sequence = GetNextSequenceValueForSource(model.SourceID);

            var entity = new EFSyncScript();
            MapModelToEntity(model, entity);
            SyncEntities.EFSyncScripts.Add(entity);
            SyncEntities.SaveChanges();

            model.ID = entity.ID;
        }

        public void Delete(int id)
        {
            AuthorisationRequestor.AuthoriseSuperuser();

            // The source is captured before the entity is removed, because its script collection
            // is renumbered below.
            var entity = GetEntityByID(id);
            var source = entity.Source;

            // Deleting is not allowed from a solution's source
            ValidateIsNotFromSolutionSource(entity.SourceID);

            SyncEntities.EFSyncScripts.Remove(entity);

            // Handle changing the sequence value of items that were after this one.
            // Basically, make the sequences contiguous again,
            int newSequence = 1;
            // Walks the source's scripts in their current sequence order and assigns 1, 2, 3 and
            // so on, so the relative order is kept while the numbers are rewritten.
            foreach (var scriptInSequence in source.SyncScripts.OrderBy(ss => ss.Sequence).ToList())
            {
                scriptInSequence.Sequence = newSequence++;
            }

            // Drop preview table if it exists
            PreviewTableUtilities.DropPreviewTable(SyncSqlConnectionCache.WrappedSqlConnection, entity);

            // One SaveChanges commits the removal and the renumbering together, after the preview
            // table has been dropped.
            SyncEntities.SaveChanges();
        }

        /// <summary>
        /// Each ID is deleted on its own, so one failure does not stop the rest. Failures are
        /// collected with the script's name where it can still be found, and a single
        /// BulkOperationException carrying the pass and fail counts is thrown only if at least one
        /// delete failed.
        /// </summary>
        public void Delete(List<int> ids)
        {
            var bulkException = new BulkOperationException();
            var passCount = 0;
            var failCount = 0;

            foreach (var id in ids)
            {
                try
                {
                    Delete(id);
                    passCount++;
                }
                catch (Exception e)
                {
                    bulkException.Add(e, "SyncScript", id.ToString(), GetEntityIdentifier(id));
                    failCount++;
                }
            }

            bulkException.PassCount = passCount;
            bulkException.FailCount = failCount;

            if (bulkException.Reports.Any())
            {
                throw bulkException;
            }
        }

        public IEnumerable<SyncScript> GetAll()
        {
            // A default PageRequest is passed, so the result is whatever that request's default
            // paging yields.
            var request = new PageRequest();
            return GetAll(request).Results;
        }

        public PageResponse<SyncScript> GetAll(PageRequest request)
        {
            // Reading all scripts needs the "Administration_Solutions" permission, not the
            // superuser check used by the other methods.
            AuthorisationRequestor.Authorise("Administration_Solutions");

            var query = Query(out var count, null, request);
            return new PageResponse<SyncScript>(CreateModelsFromEntities(query), count);
        }

        public IEnumerable<SyncScript> GetAllForSource(int sourceID)
        {
            var request = new PageRequest();
            return GetAllForSource(request, sourceID).Results;
        }

        public PageResponse<SyncScript> GetAllForSource(PageRequest request, int sourceID)
        {
            // The pre-filtered query is ordered by Sequence, so pages come back in execution
            // order.
            var sourceQuery = SyncEntities.EFSyncScripts.Where(ss => ss.SourceID == sourceID).OrderBy(ss => ss.Sequence);
            var query = Query(out var count, sourceQuery, request);
            return new PageResponse<SyncScript>(CreateModelsFromEntities(query), count);
        }

        public SyncScript GetByID(int id)
        {
            AuthorisationRequestor.AuthoriseSuperuser();
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        /// <summary>
        /// Looks up the staging template whose target matches both names. If none matches,
        /// NotFoundException is raised with the key "sourceName:itemName". The view name comes from
        /// the template's script ID, so script 42 gives "StagingView_Script_42", which is the
        /// reverse of the parse in GetPostSyncActionViewInfoIfStagingView.
        /// </summary>
        public PostSyncActionViewInfo GetPostSyncActionViewInfoForStagedItem(string sourceName, string itemName)
        {
            var template = SyncEntities.EFStagingItemTemplates
                .FirstOrDefault(template => template.TargetSourceName == sourceName && template.TargetItemName == itemName);
            if (template == null)
            {
                throw new NotFoundException(typeof(EFStagingItemTemplate), $"{sourceName}:{itemName}");
            }

            var syncScript = template.SyncScript;

            string GenerateViewName(int scriptId) => $"StagingView_Script_{scriptId}";

            return new PostSyncActionViewInfo
            {
                SourceId = syncScript.SourceID,
                SourceName = sourceName,
                ItemName = itemName,
                ViewName = GenerateViewName(template.ScriptID),
            };
        }

        /// <summary>
        /// Returns None for any name that does not match the anchored pattern exactly, such as
        /// "StagingView_Script_x" or a name with a prefix. "StagingView_Script_17" yields script ID
        /// 17. A digit string too large for int makes Int32.Parse throw, and First throws if the
        /// script has no staging template.
        /// </summary>
        public Maybe<PostSyncActionViewInfo> GetPostSyncActionViewInfoIfStagingView(String viewName)
        {
            // Check if it's a valid view to look up
            MatchCollection matches = s_stagingViewRegex.Matches(viewName);
            if (matches.Count == 0)
            {
                return Maybe<PostSyncActionViewInfo>.None;
            }

            int scriptID = Int32.Parse(matches[0].Groups[1].Value);
            EFSyncScript syncScript = GetEntityByID(scriptID);
            EFStagingItemTemplate template = syncScript.StagingItemTemplate.First();

            return new PostSyncActionViewInfo
            {
                SourceId = syncScript.SourceID,
                SourceName = template.TargetSourceName,
                ItemName = template.TargetItemName,
                ViewName = viewName,
            };
        }

        /// <summary>
        /// Same as Update except that it also refuses sources linked to a solution.
        /// </summary>
        public void UpdateWithValidateSourceFromSolution(SyncScript model)
        {
            AuthorisationRequestor.AuthoriseSuperuser();
            model.ModifiedOn = DateTime.UtcNow;
            Validate(model);
            ValidateIsNotFromSolutionSource(model.SourceID);
            UpdateSyncScript(model);
        }

        public void Update(SyncScript model)
        {
            AuthorisationRequestor.AuthoriseSuperuser();
            model.ModifiedOn = DateTime.UtcNow;
            Validate(model);
            UpdateSyncScript(model);
        }

        private void UpdateSyncScript(SyncScript model)
        {
            var entity = GetEntityByID(model.ID);
            // The stored sequence overwrites the incoming one, so an update can never move a
            // script; only the promote and demote methods change order.
            model.Sequence = entity.Sequence;
            MapModelToEntity(model, entity);
            SyncEntities.SaveChanges();
        }

        /// <summary>
        /// Swaps the script with the one directly after it. For example, with sequences 1 to 3,
        /// demoting the script at 2 moves it to 3 and the former 3 to 2. The last script, whose
        /// sequence equals the next free value minus 1, is left unchanged.
        /// </summary>
        public void DemoteInSequence(int id)
        {
            AuthorisationRequestor.AuthoriseSuperuser();

            var entity = GetEntityByID(id);

            // Demoting is not allowed from a solution's source
            ValidateIsNotFromSolutionSource(entity.SourceID);

            // Fail silently if trying to push the last item further down (max sequence value)
            if (entity.Sequence == GetNextSequenceValueForSource(entity.SourceID) - 1)
            {
                return;
            }

            entity.Sequence++;

            // Find the item that has the same target sequence # and push it up one spot (abs value - 1)
            var existingSyncScript = entity.Source.SyncScripts.SingleOrDefault(ss => ss.ID != id && ss.Sequence == entity.Sequence);
            if (existingSyncScript != null)
            {
                existingSyncScript.Sequence--;
            }

            SyncEntities.SaveChanges();
        }

        /// <summary>
        /// Swaps the script with the one directly before it. For example, promoting the script at 3
        /// moves it to 2 and the former 2 to 3. The script at 1 is left unchanged.
        /// </summary>
        public void PromoteInSequence(int id)
        {
            AuthorisationRequestor.AuthoriseSuperuser();

            var entity = GetEntityByID(id);

            // Promoting is not allowed from a solution's source
            ValidateIsNotFromSolutionSource(entity.SourceID);

            // Fail silently if trying to push the first item higher (abs value 1)
            if (entity.Sequence == 1)
            {
                return;
            }

            entity.Sequence--;

            // Find the item that has the same target sequence # and push it down one spot (abs value + 1)
            var existingSyncScript = entity.Source.SyncScripts.SingleOrDefault(ss => ss.ID != id && ss.Sequence == entity.Sequence);
            if (existingSyncScript != null)
            {
                existingSyncScript.Sequence++;
            }

            SyncEntities.SaveChanges();
        }

        /// <summary>
        /// Used for bulk-delete error reports: it falls back to the numeric ID when the script can
        /// no longer be found.
        /// </summary>
        private string GetEntityIdentifier(int id)
        {
            var entity = FindEntityByID(id);
            return entity != null ? entity.Name : id.ToString();
        }

        /// <summary>
        /// Returns the highest sequence in the source plus 1, or 1 when the source has no scripts.
        /// The Any check avoids calling Max on an empty set. Sequences 1, 2 and 5 give 6.
        /// </summary>
        private int GetNextSequenceValueForSource(int sourceID)
        {
            var nextSequenceValue = 1;
            if (SyncEntities.EFSyncScripts.Any(ss => ss.SourceID == sourceID))
            {
                nextSequenceValue = SyncEntities.EFSyncScripts.Where(ss => ss.SourceID == sourceID).Max(ss => ss.Sequence) + 1;
            }
            return nextSequenceValue;
        }

        public void CheckCanStartNewRun(int id)
        {
            GetEntityByID(id).CheckCanStartNewRun();
        }

        /// <summary>
        /// First throws if no source has this ID. Staging sources return without running anything.
        /// </summary>
        public void ExecuteForSource(int sourceID)
        {
            // Don't run sync scripts for Staging Sources. It won't necessarily do what you want with the way staging sources work due to evolving schemas.
            if (SyncEntities.EFSources.First(src => src.ID == sourceID).IsStagingSource)
            {
                return;
            }

            // Only enabled scripts run, in ascending sequence. Because the catch below rethrows, a
            // failing script stops the loop, and later scripts in the list do not run.
            var enabledScriptsInSequence = SyncEntities.EFSyncScripts.Where(ss => ss.IsEnabled && ss.SourceID == sourceID).OrderBy(ss => ss.Sequence).ToList();
            foreach (var script in enabledScriptsInSequence)
            {
                // Catch scripts with blank SQL which can happen with imported sync sources with no scripts.
                if (!string.IsNullOrWhiteSpace(script.SQL))
                {
                    // Log this manual Script execution
                    SyncScriptStartLogger.Log(script.ID, SyncScriptTrigger.Manual);

                    DateTime startDateTime = DateTime.UtcNow;
                    var scriptOutput = new StringBuilder();
                    var result = "Success";

                    try
                    {
                        // A script with a template is run through the staging runner. Otherwise
                        // its SQL runs directly with placeholders resolved. SingleOrDefault throws
                        // if a script has more than one template.
                        var stagingItemTemplate = script.StagingItemTemplate?.SingleOrDefault();
                        if (stagingItemTemplate is { } template)
                        {
                            var targetSourceName = template.TargetSourceName;
                            var targetItemName = template.TargetItemName;
                            StagingActionRunner.Value.RunStagingAction(script.SourceID, script.ID, targetSourceName, targetItemName, template.GetLoadTypeConfigDto());
                        }
                        else
                        {
                            // Drop preview table if it exists
                            PreviewTableUtilities.DropPreviewTable(SyncSqlConnectionCache.WrappedSqlConnection, script);

                            var sql = CoreDatabasePlaceholderResolver.GetPlaceholderResolvedString(script.SQL);

                            // Each script gets a fresh connection from the factory, and its info
                            // messages are captured into scriptOutput for the log. The timeout is
                            // 60 × 60 = 3600 seconds, or one hour.
                            using (var connection = SyncSqlConnectionFactory.CreateSqlConnection())
                            {
                                connection.SetInfoMessageRedirect(scriptOutput);
                                var timeout = TimeSpan.FromSeconds(60.0 * 60);
                                connection.ExecuteScript(sql, timeout);
                            }
                        }
                    }
                    catch (Exception x)
                    {
                        // The error text is appended after any captured output so the log keeps
                        // both, and the original exception is wrapped with the script and source
                        // names.
                        result = "Error";
                        scriptOutput.AppendLine();
                        scriptOutput.AppendLine(x.GetMessage(true, true));
                        throw new SyncScriptExecutionException($"An error occurred while running the sync script '{script.Name}' for sync source '{script.Source.Name}'.", x);
                    }
                    finally
                    {
                        var finishDateTime = DateTime.UtcNow;
                        // Convert.ToInt32 rounds the elapsed seconds to the nearest whole number,
                        // with ties going to the even value, so 90.4 s is stored as 90 and 2.5 s
                        // as 2.
                        var scriptDuration = Convert.ToInt32((finishDateTime - startDateTime).TotalSeconds);

                        // Set the build trigger for post script so staging or other builds will get executed
                        DatabaseBuildFlagManager.SetBuildTriggerForAllDatabases(TriggerBuildFlagsEnum.PostSyncScriptHasRun);

                        var log = new Dorlavex.Sync.Entities.SyncScriptLog()
                        {
                            SyncScriptID = script.ID,
                            Start = startDateTime,
                            End = finishDateTime,
                            Duration = scriptDuration,
                            Result = result,
                            Output = scriptOutput.ToString(),
                        };
                        SyncEntities.SyncScriptLogs.Add(log);
                        SyncEntities.SaveChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the supplied SQL, not the stored script SQL, as a job tied to the script. Any
        /// exception is logged at Info level and not rethrown, so callers learn the outcome through
        /// the script's job status and GetPreviewResults.
        /// </summary>
        public void ExecutePreview(int id, string sql, CancellationToken cancellationToken)
        {
            AuthorisationRequestor.AuthoriseSuperuser();

            var script = FindEntityByID(id);

            // Log this manual Preview execution
            SyncScriptStartLogger.Log(script.ID, SyncScriptTrigger.PreviewManual);
            try
            {
                var engine = new SqlExecutionEngine(
                    CoreDatabasePlaceholderResolver,
                    SystemSettingsRepository,
                    SyncSqlConnectionFactory,
                    true,
                    null);

                var action = new SqlCustomAction(sql, new Dictionary<string, object>());
                engine.RunAsJob(
                    script,
                    SyncEntities,
                    action,
                    cancellationToken,
                    true);
            }
            catch (Exception e)
            {
                Logger.Info(e, "Sync Script preview failed.");
            }
        }

        public TableResult GetPreviewResults(int syncScriptID, string jobID, TableRequest request)
        {
            AuthorisationRequestor.AuthoriseSuperuser();

            var syncScript = GetEntityByID(syncScriptID);

            // Results are served only for a completed job whose ID matches the caller's. A newer
            // preview run elsewhere replaces the job ID, so an older caller is told to run the
            // preview again.
            if (syncScript.JobStatus != "Complete")
            {
                var messages = new List<Message>() { new Message("Preview execution must finish before attempting to retrieve the results.") };
                throw new NotValidException(new Report("SyncScript", syncScriptID.ToString(), messages));
            }

            if (syncScript.JobID != jobID)
            {
                var messages = new List<Message>() { new Message("The preview has been executed again more recently elsewhere and the result has changed. Please run the preview again.") };
                throw new NotValidException(new Report("SyncScript", syncScriptID.ToString(), messages));
            }

            var tableName = syncScript.EscapedResultTableName;

            var timeout = TimeSpan.FromSeconds(60.0 * 60);
            // Reads the whole preview table from the [sync] schema with a one-hour timeout. The
            // name used is the entity's escaped result table name.
            var dataTable = SyncSqlConnectionCache.WrappedSqlConnection.DataTable($"select * from [sync].{tableName}", timeout);

            // The first column's name is passed to FromDataTable along with the caller's table
            // request.
            return TableResult.FromDataTable(dataTable, request, dataTable.Columns[0].ColumnName);
        }

        /// <summary>
        /// Throws NotValidException when any solution is linked to the source. The message names
        /// the source when it can be loaded, and otherwise reports sourceID as INVALID_VALUE.
        /// </summary>
        public void ValidateIsNotFromSolutionSource(int sourceID)
        {
            var svSourceID = (SyncSourceId)sourceID;
            if (SolutionsRepository.HasLinkedSolutions(svSourceID))
            {
                var source = SyncSourceRepository.GetSourceById(svSourceID);
                var messages = new List<Message>();

                if (source.HasValue)
                {
                    messages.Add(new Message($"CANNOT_UPDATE_SOLUTION_ITEM:Source:{source.GetValueOrThrow().Name}"));
                }
                else
                {
                    messages.Add(new Message("sourceID", "INVALID_VALUE"));
                }

                throw new NotValidException(new Report("SyncScript", sourceID.ToString(), messages));
            }
        }

        /// <summary>
        /// Collects every problem before throwing, so a single NotValidException can report the
        /// model errors, a missing source and a duplicate name together.
        /// </summary>
        private void Validate(SyncScript model)
        {
            var messages = ValidateModel(model);

            var syncSource = SyncSourceRepository.GetSourceById((SyncSourceId)model.SourceID);
            if (syncSource.HasNoValue)
            {
                messages.Add(new Message(nameof(model.SourceID), "INVALID_VALUE"));
            }

            if (!string.IsNullOrWhiteSpace(model.Name))
            {
                // Names must be unique within a source, ignoring case and ignoring the script
                // itself. For example, "Load" clashes with another script named "LOAD" in the same
                // source. Blank names skip this check.
                if (SyncEntities.EFSyncScripts.Any(ss => ss.ID != model.ID && ss.Name.ToLower() == model.Name.ToLower() && ss.SourceID == model.SourceID))
                {
                    messages.Add(new Message("Name", "NOT_UNIQUE"));
                }
            }

            if (messages.Any())
            {
                throw new NotValidException(new Report("SyncScript", model.ID.ToString(), messages));
            }
        }
    }
}
