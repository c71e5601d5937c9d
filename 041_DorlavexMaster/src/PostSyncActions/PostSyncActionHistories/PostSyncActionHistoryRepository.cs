/*
 * Reads the saved versions of a post sync action's script from the sync entity context.
 * SelectHistories checks that the source exists, builds a query for the histories of the script
 * with the given id under that source, and picks the history with the highest version as the
 * latest. GetHistories maps every history to a model flagged with whether it is that latest one.
 * GetSingle picks one history by id and maps it to a PostSyncAction. Failures come back as Result
 * messages rather than exceptions.
 */
using CSharpFunctionalExtensions;
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.PostSyncActions.PostSyncActionHistories;
using Dorlavex.Query;
using Dorlavex.Sync;
using Dorlavex.Sync.Server;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Master.PostSyncActions.PostSyncActionHistories
{
    public class PostSyncActionHistoryRepository : IPostSyncActionHistoryRepository
    {
        private readonly DbSet<EFSource> _sourceEntities;

        public PostSyncActionHistoryRepository(ISyncEntities syncEntities)
        {
            _sourceEntities = syncEntities.EFSources;
        }

        private EFSource GetSource(SyncSourceId sourceId)
        {
            // SingleOrDefault gives null when no source has the id, which callers use as the
            // not-found signal; it throws if more than one row matches.
            return _sourceEntities.SingleOrDefault(s => s.ID == sourceId);
        }

        public Result<IEnumerable<PostSyncActionHistoryWithIsLatest>> GetHistories(SyncSourceId sourceId, PostSyncActionId postSyncActionId)
        {
            var selectHistoriesResult = SelectHistories(sourceId, postSyncActionId);
            if (selectHistoriesResult.IsFailure)
            {
                return Result.Failure<IEnumerable<PostSyncActionHistoryWithIsLatest>>(selectHistoriesResult.Error);
            }

            // Map it to the Model
            var historyModels = selectHistoriesResult.Value.historyEntities.ToModel();

            // IsLatest compares each model's id with the latest entity's id, so only the model
            // whose id matches the highest-version history is flagged.
            var postSyncActionModelHistories = historyModels
                .Select(result => new PostSyncActionHistoryWithIsLatest
                {
                    PostSyncActionHistory = result,
                    IsLatest = result.Id == selectHistoriesResult.Value.latestVersion.ID
                });

            return Result.Success(postSyncActionModelHistories);
        }

        public Result<PostSyncAction> GetSingle(SyncSourceId sourceId, PostSyncActionId postSyncActionId, ScriptHistoryId scriptHistoryId)
        {
            var selectHistoriesResult = SelectHistories(sourceId, postSyncActionId);
            if (selectHistoriesResult.IsFailure)
            {
                return Result.Failure<PostSyncAction>(selectHistoriesResult.Error);
            }

            // The history id is matched only within this action's histories, so an id belonging to
            // another action or source yields null here.
            var historyEntity = selectHistoriesResult.Value.historyEntities.SingleOrDefault(h => h.ID == scriptHistoryId);
            // Turns a null entity into Maybe.None so the missing case is handled in one branch.
            var maybeHistoryEntity = historyEntity?.AsMaybe() ?? Maybe<EFSyncScriptHistory>.None;

            if (maybeHistoryEntity.HasNoValue)
            {
                return Result.Failure<PostSyncAction>($"Cannot rollback to version {scriptHistoryId} for Post Sync Action {postSyncActionId.Value} because it does not exist.");
            }

            // Map it to the Domain Model
            var historyEntitiesToModels = maybeHistoryEntity.Value.AsEnumerable().ToModel();

            // The single entity is wrapped in a sequence to reuse the collection mapping, whose
            // Result can fail; Single then takes its only model.
            if (historyEntitiesToModels.IsFailure)
            {
                return Result.Failure<PostSyncAction>(historyEntitiesToModels.Error);
            }

            var postSyncActionModelHistories = historyEntitiesToModels.Value.Single();

            return Result.Success(postSyncActionModelHistories);
        }

        /// <summary>
        /// Carries the latest history alongside the full history query from SelectHistories to its
        /// two callers.
        /// </summary>
        private struct selectHistoriesResult
        {
            public EFSyncScriptHistory latestVersion;
            public IEnumerable<EFSyncScriptHistory> historyEntities;
        }

        private Result<selectHistoriesResult> SelectHistories(SyncSourceId sourceId, PostSyncActionId postSyncActionId)
        {
            // The source is checked first so a missing source gets its own message instead of the
            // no-histories one.
            if (GetSource(sourceId) == null)
            {
                return Result.Failure<selectHistoriesResult>($"The Source with ID {sourceId} could not be found.");
            }

            // Get history based on the Source ID and Script ID
            var histories = _sourceEntities
                .Where(source => source.ID == sourceId)
                .SelectMany(source => source.Scripts)
                .Where(script => script.ID == postSyncActionId)
                .SelectMany(script => script.Histories);

            // Picks the history whose version equals the maximum; for versions 1, 2 and 3 it
            // returns version 3. With no histories nothing matches and the result is null.
            // SingleOrDefault throws if two histories share the highest version.
            var latestVersion = histories.SingleOrDefault(history => history.Version == histories.Max(max => max.Version));

            if (latestVersion == null)
            {
                return Result.Failure<selectHistoriesResult>($"Post Sync Action {postSyncActionId.Value} has no Histories.");
            }

            // historyEntities holds the query, not loaded rows, so each caller's enumeration or
            // filter runs against the database.
            return Result.Success(new selectHistoriesResult
            {
                latestVersion= latestVersion,
                historyEntities = histories,
            });
        }
    }
}
