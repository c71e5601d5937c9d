/*
 * Builds the query columns for one column group of a financial statement. Handle adds one column
 * each for the current, partial, forecast, previous and prior-previous period lists when that list
 * is non-empty; previous and prior-previous also need their include flag, and forecast needs a
 * variance stream map. It then adds one column per variance stream map for the budget periods.
 * Every column goes through BuildColumn, which turns a period list into a data point spanning the
 * earliest start to the latest end and returns the builder. Handle then sets the flag that marks
 * the column's role. Columns are appended in that fixed order.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.QueryModels;
using static Dorlavex.QueryModels.QueryXml;
using Shared.CQS;
using System;
using System.Collections.Generic;
using System.Linq;
using Moment = Dorlavex.Database.Metadata.Moment;

namespace Dorlavex.Query.QueryProcessing.Finance.Handlers.ColumnGeneration
{
    public class BuildColumnsGroup : IQueryHandler<BuildColumnsGroupQuery, IReadOnlyCollection<Column>>
    {
        /// <summary>
        /// Kind written onto every data point built here.
        /// </summary>
        private const string FUNCTION_KIND = "Function";

        public IReadOnlyCollection<Column> Handle(BuildColumnsGroupQuery query)
        {
            var columns = new List<Column>();

            // Each period collection must be non-null because Any() is called on it. An empty list
            // skips its column, so BuildColumn never receives an empty list, which Min and Max
            // would reject.
            if (query.CurrentPeriods.Any())
            {
                columns.Add(
                    BuildColumn(
                        query.Group,
                        query.Stream,
                        query.Measure,
                        query.PeriodTypeName,
                        query.MeasureFormat,
                        query.CurrentPeriods,
                        query.Criteria,
                        "___ACTUALS___")
                    .WithIsCurrentActual(true)
                    .Column);
            }

            if (query.PartialPeriods.Any())
            {
                columns.Add(
                   BuildColumn(
                        query.Group,
                        query.Stream,
                        query.Measure,
                        query.PeriodTypeName,
                        query.MeasureFormat,
                        query.PartialPeriods,
                        query.Criteria,
                       "___ACTUALS___")
                    .WithIsPartial(true)
                    .Column);
            }

            // With forecast periods but no variance stream map, no forecast column is produced.
            if (query.ForecastPeriods.Any() && query.VarianceStreamMaps.Any())
            {
                //NOTE A forecast must occur against one of the variance streams, so we just use the first one
                //to mimic the functionality of the previous querying service
                columns.Add(
                    BuildColumn(
                        query.Group,
                        query.VarianceStreamMaps.First().Item2,
                        query.Measure,
                        query.PeriodTypeName,
                        query.MeasureFormat,
                        query.ForecastPeriods,
                        query.Criteria,
                        "___ACTUALS___")
                    .WithIsForecast(true)
                    .Column);
            }

            // Previous and prior-previous columns need both the include flag and at least one
            // period.
            if (query.IncludePrevious && query.PreviousPeriods.Any())
            {
                columns.Add(
                    BuildColumn(
                        query.Group,
                        query.Stream,
                        query.Measure,
                        query.PeriodTypeName,
                        query.MeasureFormat,
                        query.PreviousPeriods,
                        query.Criteria,
                        "___ACTUALS___")
                    .WithIsPreviousActual(true)
                    .Column);
            }

            if (query.IncludePriorPrevious && query.PriorPreviousPeriods.Any())
            {
                columns.Add(
                    BuildColumn(
                        query.Group,
                        query.Stream,
                        query.Measure,
                        query.PeriodTypeName,
                        query.MeasureFormat,
                        query.PriorPreviousPeriods,
                        query.Criteria,
                        "___ACTUALS___")
                    .WithIsPriorPreviousActual(true)
                    .Column);
            }

            // When there are budget periods but no variance stream maps, Select yields nothing and
            // no budget columns are added.
            if (query.BudgetPeriods.Any())
            {
                // Each map yields one column over the same budget periods: Item1 becomes the
                // budget mapping name and Item2 the stream. For example, two maps give two columns
                // that differ only in stream and mapping name.
                columns.AddRange(query.VarianceStreamMaps.Select(budget =>
                    BuildColumn(
                        query.Group,
                        budget.Item2,
                        query.Measure,
                        query.PeriodTypeName,
                        query.MeasureFormat,
                        query.BudgetPeriods,
                        query.Criteria,
                        budget.Item1)
                    .WithIsStreamCurrentActual(true)
                    .Column));
            }

            return columns;
        }

        /// <summary>
        /// Shared by every branch of Handle; the caller must pass a non-empty period list and then
        /// set the column's role flag on the returned builder.
        /// </summary>
        private static QueryXmlColumnBuilder BuildColumn(
            string group,
            string stream,
            string measure,
            string periodTypeName,
            string measureFormat,
            IReadOnlyCollection<Moment> currentPeriods,
            Criteria criteria,
            string budgetMappingName)
        {
            // The data point covers the whole list. For three monthly moments this spans from the
            // first month's Start to the third month's End, regardless of their order in the
            // collection.
            var dataPointBase = new QueryXmlDataPointBuilder()
                .WithStream(stream)
                .WithMeasure(measure)
                .WithPeriodType(periodTypeName)
                .WithKind(FUNCTION_KIND)
                .WithMomentStart(currentPeriods.Min(period => period.Start))
                .WithMomentEnd(currentPeriods.Max(period => period.End))
                .WithMatrixCriteria(criteria)
                .DataPoint;

            // A fresh GUID gives each column a distinct header until SetFsDataColumnHeadersHandler
            // rewrites it.
            var columnBuilder = new QueryXmlColumnBuilder()
                .WithHeader(Guid.NewGuid().ToString()) //NOTE Gets set later
                .WithGroup(group)
                .WithDataPointBase(dataPointBase)
                .WithFormat(string.Empty, 0, measureFormat, false) //NOTE Don't know what this format string is
                .WithPeriodCount(currentPeriods.Count())
                .WithPeriodName(FinanceUtilities.GetPeriodName(currentPeriods))
                .WithBudgetMappingName(budgetMappingName);

            return columnBuilder;
        }
    }

    /// <summary>
    /// Input for BuildColumnsGroup; every period collection and VarianceStreamMaps must be set,
    /// even if empty, because Handle calls Any() on them.
    /// </summary>
    public class BuildColumnsGroupQuery : IQuery<IReadOnlyCollection<Column>>
    {
        public string PeriodTypeName { get; set; }

        public string MeasureFormat { get; set; }

        public IReadOnlyCollection<Moment> CurrentPeriods { get; set; }

        public IReadOnlyCollection<Moment> PreviousPeriods { get; set; }

        public IReadOnlyCollection<Moment> PriorPreviousPeriods { get; set; }

        public IReadOnlyCollection<Moment> BudgetPeriods { get; set; }

        public IReadOnlyCollection<Moment> ForecastPeriods { get; set; }
 
        public IReadOnlyCollection<Moment> PartialPeriods { get; set; }

        /// <summary>
        /// Item1 is used as the budget mapping name and Item2 as the stream name; the first entry's
        /// stream also serves the forecast column.
        /// </summary>
        public IEnumerable<(string, string)> VarianceStreamMaps { get; set; }

        public string Group { get; set; }

        public Criteria Criteria { get; set; }

        public bool IncludePrevious { get; set; }

        public bool IncludePriorPrevious { get; set; }

        public string Stream { get; set; }

        public string Measure { get; set; }
    }
}
