/*
 * Chooses the strategy that builds a sync item's views. The choice depends on the inline-SQL
 * database feature flag, on whether the item's query target is a view rather than a physical
 * table, and on whether materialisation is allowed and worthwhile for that item. The injected
 * repositories, trace, timings and logger are only passed on to the strategy it constructs.
 */
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    public class DataItemViewStrategyFactory : IDataItemViewStrategyFactory
    {
        private readonly Repositories.ISyncSchemaRepository _syncSchemaRepository;
        private readonly Repositories.IBuildSchemaRepository _buildSchemaRepository;
        private readonly BuildViewsStrategy _buildViewsStrategy;
        private readonly DatabaseFeatures _databaseFeatures;

        private readonly DatabaseBuildTrace _buildTrace;

        private readonly DatabaseBuildTimings _buildTimings;

        private readonly Logging.IBuildLogger _buildLogger;

        private readonly bool _enableMaterialisation;

        public DataItemViewStrategyFactory(Repositories.ISyncSchemaRepository syncSchemaRepository, Repositories.IBuildSchemaRepository buildSchemaRepository, BuildViewsStrategy buildViewsStrategy, DatabaseFeatures databaseFeatures, DatabaseBuildTrace buildTrace, DatabaseBuildTimings buildTimings, Logging.IBuildLogger buildLogger, bool enableMaterialisation)
        {
            _syncSchemaRepository = syncSchemaRepository;
            _buildSchemaRepository = buildSchemaRepository;
            _buildViewsStrategy = buildViewsStrategy;
            _databaseFeatures = databaseFeatures;
            _buildTrace = buildTrace;
            _buildTimings = buildTimings;
            _buildLogger = buildLogger;
            _enableMaterialisation = enableMaterialisation;
        }

        private static bool ItemIsView(SyncItemUsage usage) => !usage.SyncItem.QueryTargetIsAPhysicalTable;

        /// <summary>
        /// Needs the constructor flag, the build views strategy's permission and more than one
        /// reference, so an item with ReferenceCount 1 is never materialised.
        /// </summary>
        private bool ItemCanBeMaterialised(SyncItemUsage usage) => _enableMaterialisation && _buildViewsStrategy.AllowMaterialisation && usage.ReferenceCount > 1;

        public DataItemViewStrategy GetViewStrategy(SyncItemUsage usage)
        {
            var materialise = ItemCanBeMaterialised(usage);

            var isView = ItemIsView(usage);

            // With inline SQL enabled, the choice is only view versus table, and the materialise
            // flag is handed to that strategy. The trace flag below is not set on this path.
            if (_databaseFeatures.EnableBuildViewInlineSql)
            {
                if (isView)
                {
                    return new SyncViewInlineSqlStrategy(_syncSchemaRepository, _buildSchemaRepository, _buildTrace, _buildLogger, _buildTimings, materialise);
                }
                else
                {
                    return new SyncItemInlineSqlStrategy(_syncSchemaRepository, _buildSchemaRepository, _buildTrace, _buildLogger, _buildTimings, materialise);
                }
            }

            // The |= keeps an earlier true from being reset by a later usage that does not
            // qualify.
            _buildTrace.ViewsWereMaterialised |= materialise;
            
            if (isView && materialise)
            {
                return new MaterialisedViewStrategy(_syncSchemaRepository, _buildLogger, _buildTimings);
            }
            else
            {
                return new StandardViewStrategy(_syncSchemaRepository);
            }
        }
    }
}
