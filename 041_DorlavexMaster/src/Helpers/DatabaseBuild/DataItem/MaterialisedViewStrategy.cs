/*
 * Copies a sync item's query target once into a per-usage table, then creates one view per project
 * data item over that copy. Each view selects the item's conversion columns and may apply its
 * out-of-range date predicate. DropViews removes those views before dropping the table they depend
 * on.
 */
using CSharpFunctionalExtensions;
using System.Linq;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Helpers.DatabaseBuild.Repositories;
using Dorlavex.Master.Models;
using Shared.Extensions;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    public class MaterialisedViewStrategy : DataItemViewStrategy
    {
        private readonly ISyncSchemaRepository _syncSchemaRepository;

        private readonly IBuildLogger _buildLogger;

        private readonly DatabaseBuildTimings _buildTimings;

        public MaterialisedViewStrategy(ISyncSchemaRepository syncSchemaRepository, IBuildLogger buildLogger, DatabaseBuildTimings buildTimings)
        {
            _syncSchemaRepository = syncSchemaRepository;
            _buildLogger = buildLogger;
            _buildTimings = buildTimings;
        }

        /// <summary>
        /// Keyed by the usage's InstanceID, so each usage gets its own table, while view names come
        /// from the base class pattern.
        /// </summary>
        private string GetTableName(SyncItemUsage usage)
        {
            return $"temp_Build_Item_{usage.InstanceID}";
        }

        public override void CreateViews(SyncItemUsage usage)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();

            var tableName = SyncSchemaRepository.GetQualifiedName(GetTableName(usage));

            var sourceTableName = SyncSchemaRepository.GetQualifiedName(usage.SyncItem.QueryTarget);

            var selectIntoStatement = new SelectIntoStatement(tableName, sourceTableName, CSharpFunctionalExtensions.Maybe.None);

            // The table must exist before the loop because every view created below selects from
            // it.
            _syncSchemaRepository.CreateTable(selectIntoStatement);

            foreach (var dataItem in usage.ProjectDataItems)
            {
                var viewName = GetViewName(dataItem);

                var conversionFragments = dataItem.ConversionModels.Select(x => x.Select);

                var fromTableName = tableName;

                var createViewStatement = new CreateViewStatement(viewName, conversionFragments, fromTableName, dataItem.OutOfRangeDateFieldFilter.Map(filter => filter.Predicate));

                _syncSchemaRepository.CreateView(createViewStatement);

                // The stopwatch is only restarted after each view. The first logged duration
                // therefore includes the table copy, and each later one covers only its own view.
                var elapsed = stopwatch.Elapsed;
                _buildTimings.AddMaterialisationDuration(elapsed);
                _buildLogger.Log(new LogEntry("INFO", "Materialisation", elapsed.ToHHMMSS() +
                    " taken to materialise '" + dataItem.sourceName + " / " + dataItem.name + "'"), doMirror: true);

                stopwatch.Restart();
            }
        }

        public override void DropViews(SyncItemUsage usage)
        {
            foreach (var dataItem in usage.ProjectDataItems)
            {
                var viewName = GetViewName(dataItem);

                _syncSchemaRepository.DropView(viewName);
            }

            _syncSchemaRepository.DropTable(GetTableName(usage));
        }
    }
}
