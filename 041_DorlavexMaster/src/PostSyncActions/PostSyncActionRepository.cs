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
using Shared.Sql.Connection;

namespace Dorlavex.Master.PostSyncActions
{
    /// <summary>
    /// Reads post sync actions from the sync database, scoped to each source.
    /// </summary>
    public class PostSyncActionRepository : IPostSyncActionRepository
    {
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
            return _sourceEntities.SingleOrDefault(s => s.ID == id);
        }

        private IQueryable<EFSyncScript> GetSourceCollection(int sourceId)
        {
            return _syncScriptEntities.Where(ss => ss.SourceID == sourceId);
        }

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
            // The source is checked separately because an unknown source would otherwise give an
            // empty action collection, not a failure.
            if (GetSource((int)id) == null)
            {
                return Result.Failure<PostSyncActionCollection>($"The Source with ID {id} could not be found.");
            }

            return PostSyncActionMap.ToModel(GetSourceCollection((int)id));
        }

        public Result<IEnumerable<PostSyncActionWithSourceDetails>> GetAll()
        {
            var all = new List<PostSyncActionWithSourceDetails>();

            // Runs one script query per source. The first source whose actions fail to map stops
            // the whole call, and nothing gathered so far is returned.
            foreach (var sourceEntity in _sourceEntities)
            {
                var result = PostSyncActionMap.ToModel(GetSourceCollection(sourceEntity.ID));
                if (result.IsFailure)
                {
                    return Result.Failure<IEnumerable<PostSyncActionWithSourceDetails>>(result.Error);
                }

                var actions = result.Value.ToList().Select(action =>
                    PostSyncActionToPostSyncActionWithSourceDetails(action, (SyncSourceId)sourceEntity.ID, (SyncSourceName)sourceEntity.Name));

                // Concat followed by ToList copies the list on every source, so the cost grows
                // with the square of the number of actions.
                all = all.Concat(actions).ToList();
            }

            return all;
        }
    }
}
