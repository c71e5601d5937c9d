/*
 * The abstract base of the staging templates, holding the target sync source and item names that
 * each subclass passes in. Both are set once in the constructor and cannot change afterwards.
 */
using Dorlavex.ETL.SyncSources;

namespace Dorlavex.Master.PostSyncActions.StagingItemTemplates
{
    public abstract class StagingItemTemplate
    {
        protected StagingItemTemplate(SyncSourceName targetSourceName, SyncItemName targetItemName) 
        {
            TargetSourceName = targetSourceName;
            TargetItemName = targetItemName;
        }

        public SyncSourceName TargetSourceName { get; }
        public SyncItemName TargetItemName { get; }
    }
}
