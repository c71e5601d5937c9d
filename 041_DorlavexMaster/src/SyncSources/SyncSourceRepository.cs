/*
 * Loads and saves sync sources and their items through an Entity Framework context. It keeps views
 * in the sync schema matched to post-sync actions that have a staging item template. The
 * item-management Save applies added, modified and removed items, then calls SaveChanges once
 * inside Result.Try. The full-source Save maps the model onto the tracked entity, drops views for
 * deleted scripts, removes the deleted scripts and templates, saves, catches up the model and then
 * creates or alters views. It runs all of this in one transaction unless the caller already has
 * one open.
 */
using CSharpFunctionalExtensions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.PostSyncActions;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.MappingExtensions;
using Shared.EF.Context;
using Shared.EF.Entities.DbContextWrappers;
using Shared.Sql.Connection;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Master.SyncSources
{
    public class SyncSourceRepository : ISyncSourceRepository
    {
        /// <summary>
        /// This is the same object as syncEntities, so the DbSets below share its change tracker
        /// and one SaveChanges call persists changes made through any of them.
        /// </summary>
        private readonly IDbContext _dbContext;
        private readonly DbSet<EFSource> _sourceEntities;
        private readonly DbSet<EFItem> _itemEntities;
        private readonly DbSet<EFSyncScript> _syncScriptEntities;
        private readonly DbSet<EFStagingItemTemplate> _stagingItemTemplates;
        private readonly ICoreDatabasePlaceholderResolver _coreDatabasePlaceholderResolver;
        private readonly ISyncSqlConnectionCache _syncSqlConnectionCache;
        public SyncSourceRepository(
            ISyncEntities syncEntities,
            ICoreDatabasePlaceholderResolver coreDatabasePlaceholderResolver,
            ISyncSqlConnectionCache syncSqlConnectionCache
        )
        {
            _dbContext = syncEntities;
            _sourceEntities = syncEntities.EFSources;
            _itemEntities = syncEntities.EFItems;
            _syncScriptEntities = syncEntities.EFSyncScripts;
            _stagingItemTemplates = syncEntities.EFStagingItemTemplates;
            _coreDatabasePlaceholderResolver = coreDatabasePlaceholderResolver;
            _syncSqlConnectionCache = syncSqlConnectionCache;
        }

        public Result<SyncSourceCollection> GetCollection()
        {
            return _sourceEntities.ToModel();
        }

        /// <summary>
        /// Gets a source by name including all items for that source
        /// </summary>
        public Maybe<SyncSourceForItemManagement> GetSourceByNameForItemManagement(SyncSourceName sourceName)
        {
            // converting sourceName value object into a string so that MSSQL query planner accepts this query
            string sourceNameString = (string)sourceName;

            // A null from SingleOrDefault becomes an empty Maybe. SingleOrDefault throws if two
            // sources have names that differ only in case.
            return GetSourceByNameWithHydratedItems(sourceNameString).AsMaybe().Map(sourceEntity => sourceEntity.ToSyncSourceForItemManagement());
        }

        public UnitResult<string> Save(SyncSourceForItemManagement syncSourceForItemManagement)
        {
            return Result.Try(
                () =>
                {
                    // Any exception in this lambda, for example from a missing source or item, is
                    // turned into a failed result by Result.Try.
                    EFSource sourceDto = GetSource((int)syncSourceForItemManagement.Id);

                    // Commit updated/added entities
                    foreach (SyncItem item in syncSourceForItemManagement.Items)
                    {
                        // New items carry SyncItemId.None. Each is linked to the source and added
                        // to its Items, so EF inserts it on SaveChanges.
                        if (item.Id == SyncItemId.None)
                        {
                            var newDto = new EFItem() { Source = sourceDto };
                            item.UpdateEntity(newDto);
                            sourceDto.Items.Add(newDto);
                        }
                        else if (item.Modified)
                        {
                            // Find returns the tracked entity, so UpdateEntity's changes are
                            // saved. Existing items that are not Modified are left untouched.
                            var dto = _itemEntities.Find((int)item.Id);
                            item.UpdateEntity(dto);
                        }
                    }

                    // Status updated items wont be in the removal tracker but we don't care because they've already been deleted from the collection
                    foreach (SyncItem removedItem in syncSourceForItemManagement.Items.RemovalTracker.GetRemovedItems())
                    {
                        // Each removed item is looked up by ID and marked for deletion.
                        var dto = _itemEntities.Find((int)removedItem.Id);
                        _itemEntities.Remove(dto);
                    }

                    // A single SaveChanges applies the inserts, updates and deletes together.
                    _dbContext.SaveChanges();
                }
            );
        }

        public Result<SyncItem> GetItemById(SyncItemId id)
        {
            // An unknown ID fails with an "Item with id: … not found" message. MapTry turns a
            // mapping exception into a failure.
            return _itemEntities.Find(id.Value).AsMaybe().ToResult($"Item with id: {id} not found").MapTry(item => item.ToModel());
        }

        public Result<SyncSource, MessageCollection> Save(SyncSource parentSource)
        {
            EFSource parentSourceDto = GetSource((int)parentSource.ID);

            // Start transaction if one isn't already active.
            IDbContextTransactionWrapper transaction = null;
            // A transaction is begun, and owned, only when none is active. Otherwise the variable
            // stays null, so the using and the ?. calls below do nothing and the caller's
            // transaction decides the outcome.
            if (_dbContext.DbContextConnectionWrapper.CurrentTransaction == null)
            {
                transaction = _dbContext.DbContextConnectionWrapper.BeginTransaction();
            }

            using (transaction)
            {
                bool viewGenerationFailed = false;
                // Each Tap runs only while the chain is still successful. Views are dropped before
                // their scripts are removed. SaveChanges runs before CatchupModel and
                // GenerateViews because view names are built from action IDs.
                Result parentSourceSaved = SyncSourceMap.UpdateDTO(parentSource, parentSourceDto, out PostSyncActionCollection updatedSqlActions, out IEnumerable<EFSyncScript> deletedActions, out IList<EFStagingItemTemplate> deletedTemplates)
                    .Tap(() => DeleteViews(deletedActions))
                    .Tap(() => _syncScriptEntities.RemoveRange(deletedActions))
                    .Tap(() => _stagingItemTemplates.RemoveRange(deletedTemplates))
                    .Tap(() => _dbContext.SaveChanges())
                    .Bind(() => SyncSourceMap.CatchupModel(parentSource, parentSourceDto))
                    .Bind(() => GenerateViews(updatedSqlActions.ToList()).TapError(_ => viewGenerationFailed = true));

                var messages = new List<Message>();
                if (parentSourceSaved.IsSuccess)
                {
                    transaction?.Commit();
                }
                else
                {
                    messages.Add(new Message(parentSourceSaved.Error));
                    // A rollback here also undoes the SaveChanges above, but only when this method
                    // began the transaction.
                    transaction?.Rollback();

                    if (viewGenerationFailed)
                    {
                       // The flag adds a second message keyed to Sql, so view failures can be told
                       // apart from mapping or save failures.
                       messages.Add(new Message("Sql", "INVALID_VALUE"));
                    }
                }

                // On success the same model instance is returned, after CatchupModel has run on
                // it.
                return parentSourceSaved.IsSuccess
                    ? parentSource
                    : Result.Failure<SyncSource, MessageCollection>(new MessageCollection(messages));
            }
        }

        public Result GenerateView(PostSyncAction action)
        {
            return GenerateViews(new List<PostSyncAction>() { action });
        }

        public Maybe<SyncSource> GetSourceById(SyncSourceId id)
        {
            return GetSource(id.Value).AsMaybe().Map(source => source.ToModel());
        }

        private Result GenerateViews(IList<PostSyncAction> actions)
        {
            // Only actions with a staging item template get a view. Blank SQL is skipped, and any
            // view that action already has is left as it is.
            foreach (PostSyncAction action in actions.Where(a => a.StagingItemTemplate.HasValue))
            {
                if (action.Sql.ToString().Trim().Length > 0)
                {
                    // Placeholders are resolved before the SQL is used. For script 42, the first
                    // save runs "create view sync.StagingView_Script_42 as …" and later saves run
                    // "alter".
                    var queryWithPlaceholders = _coreDatabasePlaceholderResolver.GetPlaceholderResolvedString((string)action.Sql);
                    var viewName = GenerateViewName((int)action.ID);
                    var createOrAlter = _syncSqlConnectionCache.WrappedSqlConnection.DoesViewExist(viewName, "sync") ? "alter" : "create";
                    try
                    {
                        _syncSqlConnectionCache.WrappedSqlConnection.ExecuteSqlCommand($"{createOrAlter} view sync.{viewName} as {queryWithPlaceholders}");
                    }
                    catch (Exception ex)
                    {
                        // The first failure returns at once, and actions later in the list are not
                        // processed.
                        return Result.Failure($"Generating views for post-sync actions failed with exception: {ex.Message}");
                    }
                }
            }

            return Result.Success();
        }

        private Result DeleteViews(IEnumerable<EFSyncScript> deletedActions)
        {
            // Only scripts with at least one staging template can have a view. Because "if exists"
            // is used, a missing view does not cause a failure.
            foreach (EFSyncScript action in deletedActions.Where(a => a.StagingItemTemplate.Any()))
            {
                var viewName = GenerateViewName(action.ID);
                try
                {
                    _syncSqlConnectionCache.WrappedSqlConnection.ExecuteSqlCommand($"drop view if exists sync.{viewName}");
                }
                catch (Exception ex)
                {
                    return Result.Failure($"Deleting views for post-sync actions failed with exception: {ex.Message}");
                }
            }

            return Result.Success();
        }

        private EFSource GetSource(int id)
        {
            return _sourceEntities.Find(id);
        }

        private EFSource GetSourceByNameWithHydratedItems(string name)
        {
            // Include loads the items in the same query. Both names are lowered, so the match
            // ignores case.
            return _sourceEntities.Include(s => s.Items).SingleOrDefault(s => s.Name.ToLower() == name.ToLower());
        }

        private string GenerateViewName(int scriptId)
        {
            // GenerateViews and DeleteViews both build names here, so any change affects creating
            // and dropping alike. For example, ID 7 gives StagingView_Script_7.
            return $"StagingView_Script_{scriptId}";
        }
    }
}
