/*
 * Inline SQL strategy that only ever materialises a sync item with its filters applied. When the
 * base class reports that the filters cannot be applied, it returns failure instead of falling
 * back.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Helpers.DatabaseBuild.Repositories;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    public class SyncItemInlineSqlStrategy : AbstractInlineSqlStrategy
    {
        public SyncItemInlineSqlStrategy(
            ISyncSchemaRepository syncSchemaRepository, IBuildSchemaRepository buildSchemaRepository,
            DatabaseBuildTrace buildTrace, IBuildLogger buildLogger,
            DatabaseBuildTimings databaseBuildTimings, bool itemCanBeMaterialised) :
            base(
                syncSchemaRepository, buildSchemaRepository, buildTrace, buildLogger, databaseBuildTimings,
                itemCanBeMaterialised)
        {
        }

        protected override MaterialisationResult Materialise(string syncItemTableName, string syncDbName, SyncItemUsage usage)
        {
            // Without this check, MaterialiseWithFilters would be called for usages whose filters
            // cannot be applied. SyncViewInlineSqlStrategy copies the unfiltered table instead.
            if (CanMaterialiseWithFilters(usage) == false)
                return MaterialisationResult.Failure;

            return MaterialiseWithFilters(syncItemTableName, syncDbName, usage);
        }
    }
}
