/*
 * Extends PostSyncAction with the ID of the sync source it belongs to. The base is built with no
 * job and an empty history, so an instance carries only the action's own settings, its optional
 * staging template and this settable source ID.
 */
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.PostSyncActions.Jobs;
using Dorlavex.Master.PostSyncActions.PostSyncActionHistories;
using Dorlavex.Master.PostSyncActions.StagingItemTemplates;
using CSharpFunctionalExtensions;
using System;
using System.Linq;

namespace Dorlavex.Master.PostSyncActions
{
    public class PostSyncActionWithSourceId : PostSyncAction
    {
        public PostSyncActionWithSourceId(PostSyncActionId id, PostSyncActionName name, bool isEnabled, PostSyncActionSql sql, DateTime modifiedOn, Maybe<StagingItemTemplate> stagingItemTemplate, SyncSourceId syncSourceId)
            : base(id, name, isEnabled, sql, modifiedOn, Maybe<PostSyncActionJob>.None, stagingItemTemplate, Enumerable.Empty<PostSyncActionHistory>())
        {
            SyncSourceId = syncSourceId;
        }

        public SyncSourceId SyncSourceId { get; set; }
    }
}
