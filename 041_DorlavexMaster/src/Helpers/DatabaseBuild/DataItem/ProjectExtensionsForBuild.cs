/*
 * For every data item used by a project's streams or dimensions, fills in the conversion models
 * the build needs and, where the item has a date field mapping, an out-of-range date filter. It
 * first gathers the items with a flag for balance-stream use and works out the rolling history
 * range from the build start time. Then, item by item, it resolves the sync data source, generates
 * the conversions, and builds the filter from the single date conversion's specs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.Models.Project;
using Shared.Sql.Connection;
using Shared.Time;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    public static class ProjectExtensionsForBuild
    {
        /// <summary>
        /// Uses the project's own Dimensions and Streams as the item sources.
        /// </summary>
        public static void SetDataItemBuildProperties(
            this Project project, DateTimeOffset buildStartTime, IItemContext itemContext,
            IWrappedSqlConnection wrappedSqlConnection) =>
            SetDataItemBuildProperties(
                project, project.Dimensions, project.Streams, buildStartTime, itemContext);

        public static void SetDataItemBuildProperties(
            this Project project, IEnumerable<Dimension> dimensions, IEnumerable<Stream> streams,
            DateTimeOffset buildStartTime, IItemContext itemContext)
        {
            // Dimension items are always flagged as not balance. Null items are dropped here, so
            // the loop never sees them. The query is lazy and runs once, in the foreach.
            var allDataUsages = streams.SelectMany<Stream, (DataItems? DataItem, bool IsBalance)>(s => s.DataItems.Select(di => (di, s.IsBalance)))
                                      .Concat(dimensions.SelectMany<Dimension, (DataItems? DataItem, bool IsBalance)> (d => d.DataItems.Select(di => (di,false))))
                                      .Where(usage => usage.DataItem != null);

            // Runs against the item context before any per-item GetDataSource lookup in the loop.
            itemContext.GetAllDataSources(project);

            DateRange rollingHistoryDateRange = project.RollingHistoryConfiguration.GetDateRange(buildStartTime);

            var conversionGenerator =
                new ColumnConversionGenerator(
                    project, itemContext.GetPlaceholderReplacedTransformColumnExpression);

            foreach (var (projectDataItem, usedByBalanceStream) in allDataUsages)
            {
                var dataSource = itemContext.GetDataSource(
                    new SyncItemKey(
                        projectDataItem.id, projectDataItem.asBudgetItem,
                        projectDataItem.budgetSplitType, projectDataItem.workingDayCalendarID));

                // With no date field mapping, range stays None and no filter is built.
                // Balance-stream items use the default transaction range instead of the rolling
                // history range.
                var range = projectDataItem.DateFieldMapping.Map(
                    dfm => usedByBalanceStream ? Shared.Constants.DefaultTransactionDateRange : rollingHistoryDateRange);

                // This must be set before the filter below, because the filter reads these models.
                projectDataItem.ConversionModels =
                    conversionGenerator.Generate(projectDataItem, dataSource);

                // Single throws when a mapped item has no Date conversion, or more than one.
                projectDataItem.OutOfRangeDateFieldFilter = range.Map(
                    tdr =>
                        new OutOfRangeDateFieldFilter(
                            (projectDataItem.ConversionModels
                                .Single(cm => cm.Type == Conversion.ConversionType.Date)
                                .Specs as IDateTargetSpecs)!, tdr
                        ));
            }
        }
    }
}
