/*
 * A staging item template subtype that adds no behaviour beyond its base class.
 */
using Dorlavex.ETL;
using Dorlavex.ETL.SyncSources;

namespace Dorlavex.Master.PostSyncActions.StagingItemTemplates
{
    public class FullStagingItemTemplate : StagingItemTemplate
    {
        /// <summary>
        /// Forwards both target names to the base constructor unchanged, without checking them
        /// here.
        /// </summary>
        public FullStagingItemTemplate(
            SyncSourceName targetSourceName,
            SyncItemName targetItemName)
            : base(targetSourceName, targetItemName)
        {
        }
    }
}
