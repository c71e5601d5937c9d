/*
 * Reads and changes post sync action data through the Entity Framework sync context, plus one raw
 * SQL read. Per-source reads map a source's scripts through PostSyncActionMap. Most per-action
 * operations start from GetScript, which checks that the source exists and then finds the script
 * among that source's scripts. Paged log and history reads hand an ordered query to a page query
 * factory that returns one page and a total count. Exceptions inside Result.Try blocks become
 * failure messages, and DeleteLogs is the only method here that saves changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.Entities;
using Dorlavex.Master.PostSyncActions.PostSyncActionHistories;
using Dorlavex.Master.SyncSources;
using Dorlavex.Query;
using Dorlavex.Sync.Entities;
using Shared.Helpers;
using Shared.Sql.Connection;

namespace Dorlavex.Master.PostSyncActions
{
    public class PostSyncActionRepository : IPostSyncActionRepository
    {
        /// <summary>
        /// Kept for SaveChanges in DeleteLogs; the DbSet fields below are taken from this context
        /// or from the master context.
        /// </summary>
        private readonly Sync.Entities.ISyncEntities _syncEntities;
        private readonly DbSet<EFSource> _sourceEntities;
        private readonly DbSet<EFSyncScript> _syncScriptEntities;
        private readonly DbSet<EFSyncScriptHistory> _syncScriptHistoryEntities;
        private readonly DbSet<SyncScriptLog> _syncScriptLogEntities;
        private readonly DbSet<EFSolutionSource> _solutionSourceEntities;
        private readonly DbSet<EFStagingItemTemplate> _stagingItemTemplates;
        private readonly ISyncSqlConnectionCache _syncSqlConnectionCache;
        private readonly IPostSyncActionEntityQueryFactoryProvider _postSyncActionEntityQueryFactoryProvider;

        public PostSyncActionRepository(Sync.Entities.ISyncEntities syncEntities,
            Master.Entities.IMasterEntities masterEntities,
            ISyncSqlConnectionCache syncSqlConnectionCache,
            IPostSyncActionEntityQueryFactoryProvider postSyncActionEntityQueryFactoryProvider)
        {
            _syncEntities = syncEntities;
            _sourceEntities = syncEntities.EFSources;
            _syncScriptEntities = syncEntities.EFSyncScripts;
            _syncScriptHistoryEntities = syncEntities.EFSyncScriptHistories;
            _syncScriptLogEntities = syncEntities.SyncScriptLogs;
            _solutionSourceEntities = masterEntities.EFSolutionSources;
            _stagingItemTemplates = syncEntities.EFStagingItemTemplates;
            _syncSqlConnectionCache = syncSqlConnectionCache;
            _postSyncActionEntityQueryFactoryProvider = postSyncActionEntityQueryFactoryProvider;
        }

        private EFSource GetSource(int id)
        {
            // Returns null when no source has the id; callers treat that as not found before
            // touching its scripts.
            return _sourceEntities.SingleOrDefault(s => s.ID == id);
        }

        private IQueryable<EFSyncScript> GetSourceCollection(int sourceId)
        {
            // Filters by the foreign key only and returns the unexecuted query, so callers may add
            // further conditions.
            return _syncScriptEntities.Where(ss => ss.SourceID == sourceId);
        }

        /// <summary>
        /// Copies the action's fields into a type that also carries its source's id and name, as
        /// used by GetAll.
        /// </summary>
        private PostSyncActionWithSourceDetails PostSyncActionToPostSyncActionWithSourceDetails(PostSyncAction action,
            SyncSourceId syncSourceId, SyncSourceName syncSourceName)
        {
            return new PostSyncActionWithSourceDetails(action.ID, action.Name, action.IsEnabled, action.Sql,
                action.ModifiedOn, action.StagingItemTemplate, syncSourceId, syncSourceName);
        }

        private PostSyncActionWithSourceId PostSyncActionToPostSyncActionWithSourceId(PostSyncAction action, SyncSourceId syncSourceId)
        {
            return new PostSyncActionWithSourceId(action.ID, action.Name, action.IsEnabled, action.Sql,
                action.ModifiedOn, action.StagingItemTemplate, syncSourceId);
        }

        public Result<PostSyncActionCollection> GetCollection(SyncSourceId id)
        {
            // A missing source fails here, so an existing source with no actions stays distinct
            // from an unknown one.
            if (GetSource((int)id) == null)
            {
                return Result.Failure<PostSyncActionCollection>($"The Source with ID {id} could not be found.");
            }

            return PostSyncActionMap.ToModel(GetSourceCollection((int)id));
        }

        public Result<IEnumerable<PostSyncActionWithSourceDetails>> GetAll()
        {
            var all = new List<PostSyncActionWithSourceDetails>();

            // Each source's actions are mapped separately and tagged with that source's id and
            // name before being appended.
            foreach (var sourceEntity in _sourceEntities)
            {
                var result = PostSyncActionMap.ToModel(GetSourceCollection(sourceEntity.ID));
                if (result.IsFailure)
                {
                    // The first mapping failure aborts the whole call, and actions gathered so far
                    // are discarded.
                    return Result.Failure<IEnumerable<PostSyncActionWithSourceDetails>>(result.Error);
                }

                var actions = result.Value.ToList().Select(action =>
                    PostSyncActionToPostSyncActionWithSourceDetails(action, (SyncSourceId)sourceEntity.ID, (SyncSourceName)sourceEntity.Name));

                all = all.Concat(actions).ToList();
            }

            // The list converts implicitly to a successful Result.
            return all;
        }

        public Result<PostSyncAction> Get(SyncSourceId sourceId, PostSyncActionId actionId)
        {
            // If the collection's indexer yields null, Maybe.From turns it into None and the call
            // ends with the not-found failure.
            return GetCollection(sourceId)
                .Bind(actions => Maybe.From(actions[actionId])
                    .ToResult($"The Action with ID {actionId} from Source ID {sourceId} could not be found."));
        }

        /// <summary>
        /// Reads the table that the action's last script preview wrote its rows to.
        /// </summary>
        public Result<DataTable> GetResults(SyncSourceId sourceId, PostSyncActionId actionId)
        {
            // Reads every row of the result table named on the script, with the schema bracketed
            // and the table name used as already escaped, under a one-hour timeout. A query error
            // becomes a failure message.
            return GetScript(sourceId, actionId)
                .Bind(script => Result.Try(
                    () => _syncSqlConnectionCache.WrappedSqlConnection.DataTable(
                        $"select * from [{script.ResultSchemaName}].{script.EscapedResultTableName}", TimeSpan.FromHours(1)),
                    ex => $"Reading the preview results of Post Sync Action {actionId} failed with exception: {ex.Message}"));
        }

        public Result<PostSyncActionHistory> GetPostSyncActionHistory(PostSyncActionHistoryId id, PostSyncActionId actionId)
        {
            var historyId = (int)id;
            var scriptId = (int)actionId;
            // Both ids must match, so a history id that belongs to another action is reported as
            // not found.
            var history = _syncScriptHistoryEntities.SingleOrDefault(h => h.ID == historyId && h.ScriptID == scriptId);

            return Maybe.From(history)
                .ToResult($"The History with ID {id} of Post Sync Action {actionId} could not be found.")
                .Map(entity => entity.ToModel());
        }

        /// <summary>
        /// Finds the staging action that loads into the given item of the given source.
        /// </summary>
        public Result<PostSyncActionWithSourceId> GetPostSyncActionFromStagingItem(SyncSourceName targetSourceName, SyncItemName targetItemName)
        {
            var sourceName = (string)targetSourceName;
            var itemName = (string)targetItemName;
            // Include loads the template's script in the same query, which the mapping below
            // needs. If several templates target the same item, FirstOrDefault takes one of them.
            var template = _stagingItemTemplates
                .Include(t => t.SyncScript)
                .FirstOrDefault(t => t.TargetSourceName == sourceName && t.TargetItemName == itemName);

            if (template == null)
            {
                return Result.Failure<PostSyncActionWithSourceId>(
                    $"No Post Sync Action loads into the Item '{itemName}' of the Source '{sourceName}'.");
            }

            // The mapping is wrapped in Result.Try, so an exception while converting the script
            // becomes a failure instead of propagating.
            return Result.Try(() => template.SyncScript.ToModel())
                .Map(action => PostSyncActionToPostSyncActionWithSourceId(action, (SyncSourceId)template.SyncScript.SourceID));
        }

        public Result<PostSyncActionLogPageResult> GetLogPage(SyncSourceId sourceId, PostSyncActionId postSyncActionId, PageRequest pageRequest)
        {
            return GetScript(sourceId, postSyncActionId).Bind(script => Result.Try(() =>
            {
                var scriptId = script.ID;
                // Newest runs first unless the request sorts otherwise; paging needs an ordered query.
                var logs = _syncScriptLogEntities.Where(log => log.SyncScriptID == scriptId).OrderByDescending(log => log.Start);
                // The factory applies the page request to the ordered query and returns both the
                // page and the total row count for the script.
                var (page, totalCount) = _postSyncActionEntityQueryFactoryProvider.ForEntity<SyncScriptLog>()
                    .GetEntityPageQueryWithTotalCount(logs, pageRequest);

                // The page is materialised before mapping, so the mapping runs in memory rather
                // than being translated to SQL.
                return new PostSyncActionLogPageResult(page.ToList().ToModel().ToList(), totalCount);
            }, ex => ex.Message));
        }

        public Result DeleteLogs(SyncSourceId sourceId, PostSyncActionId postSyncActionId)
        {
            return GetScript(sourceId, postSyncActionId).Bind(script => Result.Try(() =>
            {
                var scriptId = script.ID;
                // Removes every log row of the script; SaveChanges then commits this and any other
                // pending change tracked by the context.
                _syncScriptLogEntities.RemoveRange(_syncScriptLogEntities.Where(log => log.SyncScriptID == scriptId));
                _syncEntities.SaveChanges();
            }, ex => ex.Message));
        }

        /// <summary>
        /// The latest version is the most recently modified history of the action.
        /// </summary>
        public Result<PostSyncActionHistoryPageResult> GetHistoryPage(SyncSourceId sourceId, PostSyncActionId postSyncActionId, PageRequest pageRequest)
        {
            return GetScript(sourceId, postSyncActionId).Bind(script => Result.Try(() =>
            {
                var scriptId = script.ID;
                var histories = _syncScriptHistoryEntities.Where(history => history.ScriptID == scriptId);
                // The latest is the history with the newest ModifiedOn, and the higher id breaks
                // ties: histories 4 and 7 saved at the same time give 7. With no histories the
                // nullable id is null.
                var latestId = histories.OrderByDescending(history => history.ModifiedOn).ThenByDescending(history => history.ID)
                    .Select(history => (int?)history.ID).FirstOrDefault();
                var (page, totalCount) = _postSyncActionEntityQueryFactoryProvider.ForEntity<EFSyncScriptHistory>()
                    .GetEntityPageQueryWithTotalCount(histories.OrderByDescending(history => history.ModifiedOn), pageRequest);

                var pageWithIsLatest = page.ToList().Select(history => new PostSyncActionHistoryWithIsLatest
                {
                    PostSyncActionHistory = history.ToModel(),
                    IsLatest = history.ID == latestId
                }).ToList();

                return new PostSyncActionHistoryPageResult(pageWithIsLatest, totalCount);
            }, ex => ex.Message));
        }

        private Result<EFSyncScript> GetScript(SyncSourceId sourceId, PostSyncActionId actionId)
        {
            var sourceIdValue = (int)sourceId;
            var scriptId = (int)actionId;

            // The source is checked separately so a missing source and a missing action get
            // different messages.
            if (GetSource(sourceIdValue) == null)
            {
                return Result.Failure<EFSyncScript>($"The Source with ID {sourceId} could not be found.");
            }

            // The script must belong to the given source, so an action id from another source is
            // not found.
            return Maybe.From(GetSourceCollection(sourceIdValue).SingleOrDefault(script => script.ID == scriptId))
                .ToResult($"The Action with ID {actionId} from Source ID {sourceId} could not be found.");
        }
    }
}
