/*
 * A staging template for an item loaded incrementally by date. Besides the target source and item
 * names, it records the single column that drives the incremental load.
 */
using Dorlavex.ETL;
using Dorlavex.ETL.SyncSources;

namespace Dorlavex.Master.PostSyncActions.StagingItemTemplates
{
    public class IncrementalByDateStagingItemTemplate : StagingItemTemplate
    {
        public IncrementalByDateStagingItemTemplate(SyncSourceName targetSourceName, SyncItemName targetItemName, SqlColumnName incrementalKeyColumn)
            : base(targetSourceName, targetItemName)
        {
            IncrementalKeyColumn = incrementalKeyColumn;
        }

        public SqlColumnName IncrementalKeyColumn { get; }
    }
}
