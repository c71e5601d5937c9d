/*
 * A post-sync action that carries both the ID and the name of its sync source, adding the name to
 * what PostSyncActionWithSourceId holds. Like that base, it is built with no job and an empty
 * history.
 */
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.PostSyncActions.Jobs;
using Dorlavex.Master.PostSyncActions.PostSyncActionHistories;
using Dorlavex.Master.PostSyncActions.StagingItemTemplates;
using CSharpFunctionalExtensions;
using System;

namespace Dorlavex.Master.PostSyncActions
{
    public class PostSyncActionWithSourceDetails : PostSyncActionWithSourceId
    {
        public PostSyncActionWithSourceDetails(PostSyncActionId id, PostSyncActionName name, bool isEnabled, PostSyncActionSql sql, DateTime modifiedOn, Maybe<StagingItemTemplate> stagingItemTemplate, SyncSourceId syncSourceId, SyncSourceName syncSourceName)
            : base(id, name, isEnabled, sql, modifiedOn, stagingItemTemplate, syncSourceId) 
        {
            SyncSourceName = syncSourceName;
        }

        public SyncSourceName SyncSourceName { get; set; }
    }
}
