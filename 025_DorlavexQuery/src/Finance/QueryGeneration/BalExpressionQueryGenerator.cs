/*
 * Builds a balance-sheet expression query from the request's input query for a BalanceSheetEntity.
 * Generate runs a fixed sequence on NewQuery. SetLevels swaps the statement dimension for the
 * balance sheet's own top-level dimension and splits the dimensions into row levels and one column
 * dimension. Columns and headers are added next. Last, each column's data points are rewritten as
 * cumulative balances from the epoch: average and movement columns become two-point expressions
 * over the balance the day before the period and at its end, and closing columns keep one point.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using Dorlavex.Database.Metadata;
using Dorlavex.FS.Handlers.GetStatementByNameAndDatabaseID;
using Dorlavex.FS.Models;
using Dorlavex.Query.Extensions;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.QueryProcessing.Finance;
using Dorlavex.Query.QueryProcessing.Finance.Handlers;
using Dorlavex.QueryModels;

using static Dorlavex.QueryModels.QueryXml;

using Moment = Dorlavex.QueryModels.QueryXml.Moment;
using MetadataMoment = Dorlavex.Database.Metadata.Moment;
using Stream = Dorlavex.QueryModels.QueryXml.Stream;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    public class BalExpressionQueryGenerator : FinanceQueryGeneratorBase
    {
        public BalExpressionQueryGenerator(IQueryContext context, IQueryRequest request, IQueryFlags flags, IDefinedPeriodRetriever definedPeriodRetriever) : base(context, request, flags, definedPeriodRetriever)
        {
        }

        protected override string VarianceStreamSelector(BudgetMapping budgetMapping)
        {
            return budgetMapping.BalanceSheetStream;
        }

        /// <summary>
        /// Order matters: SetLevels needs the NewQuery that Initialize built, and AdjustColumns
        /// runs last because it rewrites the data points of every column that AddColumns added.
        /// </summary>
        internal QueryXml Generate(BalanceSheetEntity entity)
        {
            Initialize(OriginalQueryRequest.InputQueryXml);

            SetLevels(entity);
            AddColumns();
            AddColumnHeaders();
            AdjustColumns(entity);

            return NewQuery;
        }

        private void SetLevels(BalanceSheetEntity entity)
        {
            Dorlavex.FS.Models.Statement statement = StatementUtilities.GetStatement(OriginalQueryRequest);
            string statementDimension = statement.TopLevelDimension;
            string balanceSheetDimension = OriginalQueryRequest.StatementsService.GetStatementByNameAndDatabaseID.Handle(new GetStatementByNameAndDatabaseIDQuery(entity.StatementName, OriginalQueryRequest.DatabaseID)).TopLevelDimension;

            // Every dimension equal to the statement's top-level dimension is replaced by the
            // balance sheet's. For example, dimensions [S, D, P], with S the statement dimension
            // and B the balance sheet's, give [B, D, P].
            string[] levelNames = QueryXmlUtils.GetDimensions(NewQuery).Select(l => l == statementDimension ? balanceSheetDimension : l).ToArray();
            // The last dimension becomes the column dimension. Last throws
            // InvalidOperationException if NewQuery has no dimensions.
            string columnDimension = levelNames.Last();
            // Except is a set difference, so it also drops duplicate names and any earlier
            // occurrence of the column dimension from the row levels.
            IEnumerable<string> rowDimensions = levelNames.Except(new[] { columnDimension });

            NewQuery.View.Levels.Clear();
            NewQuery.View.Levels.AddRange(rowDimensions.Select(l => new Level(l)));
            NewQuery.View.Dimension = columnDimension;

            // The builder's result replaces NewQuery, with the balance sheet dimension as its code
            // property.
            NewQuery = new QueryXmlBuilder(NewQuery).WithCodeProperty(balanceSheetDimension);
        }

        protected override void AddColumns()
        {
            // When the input query qualifies, an extra set of columns with IncludePeriods forced
            // to false is added before base.AddColumns runs. Measures.First throws if the view has
            // no measure.
            if (HasIncludePeriodsTotalGroup())
            {
                IEnumerable<Column> balances = GetFsDataColumnsHandler.Handle(
                    new GetFsDataColumns
                    {
                        IncludePrevious = NewQuery.View.IncludePrevious,
                        IncludePriorPrevious = NewQuery.View.IncludePriorPrevious,
                        IncludeLastPeriod = NewQuery.View.IncludeLastPeriod,
                        HideTotal = NewQuery.View.HideTotal,
                        IncludePeriods = false,
                        MatrixCriteriaList = NewQuery.Matrix?.CriteriaList,
                        Stream = NewQuery.View.Stream,
                        DefinedPeriod = DefinedPeriod,
                        DatabaseMetadata = DatabaseMetadata,
                        UserNow = UserNow,
                        VarianceStreamMaps = GetVarianceStreams(),
                        BudgetPeriod = NewQuery.View.FinancialStatement?.BudgetPeriod,
                        Measure = NewQuery.View.Measures.First().Name
                    }
                );
                NewQuery.Columns.AddRange(balances);
            }

            base.AddColumns();
        }

        private void AdjustColumns(BalanceSheetEntity entity)
        {
            // Maps each budget mapping's name to its balance-sheet stream, and the actuals key to
            // Balance Sheet. ToDictionary throws on duplicate mapping names, and Add throws if a
            // mapping is already named with the actuals key.
            Dictionary<string, string> streams = BudgetMappings.ToDictionary(b => b.Name, b => b.BalanceSheetStream);
            streams.Add("___ACTUALS___", "Balance Sheet");

            foreach (Column c in NewQuery.Columns)
            {
                // A column whose mapping name is not in the map leaves stream null, and the clones
                // below get that null.
                streams.TryGetValue(c.BudgetMappingName, out string stream);

                DataPoint dataPoint = c.DataPointBase;

                // Subtracting a day from the period start gives the last day before the period.
                // For a column over 2023-07-01 to 2023-09-30 this is 2023-06-30.
                DateTime dataPointStartMinusADay = dataPoint.MomentStart.ToDateTime().AddDays(-1);
                DateTime dataPointEnd = dataPoint.MomentEnd.ToDateTime();
                switch (entity.EntityType)
                {
                    // Average: in the example above, a is the balance from the epoch to 2023-06-30
                    // and b is the balance from the epoch to 2023-09-30, and the expression takes
                    // their mean. DataPointBase is cleared because the value now comes from
                    // DataPointList.
                    case BalanceSheetEntityType.Average:
                        c.DataPointBase = null;
                        DataPoint cameInto = With(dataPoint, stream, MetadataMoment.Epoch, dataPointStartMinusADay);
                        DataPoint leftByTheEnd = With(dataPoint, stream, MetadataMoment.Epoch, dataPointEnd);
                        c.DataPointList = new List<DataPoint> { cameInto, leftByTheEnd };
                        c.Type = ColumnType.Expression;
                        c.Expression = "(a+b)/2";
                        break;
                    // Closing: only the start moves to the epoch. No end is passed, so With keeps
                    // the cloned end and the value is the balance at the column end.
                    case BalanceSheetEntityType.Closing:
                        c.DataPointBase = With(dataPoint, stream, MetadataMoment.Epoch);
                        break;
                    // Movement: the same two balances as the average, with b - a giving the change
                    // over the period.
                    case BalanceSheetEntityType.Movement:
                        c.DataPointBase = null;
                        DataPoint openingBalance = With(dataPoint, stream, MetadataMoment.Epoch, dataPointStartMinusADay);
                        DataPoint closingBalance = With(dataPoint, stream, MetadataMoment.Epoch, dataPointEnd);
                        c.DataPointList = new List<DataPoint> { openingBalance, closingBalance };
                        c.Type = ColumnType.Expression;
                        c.Expression = "b - a";
                        break;
                    // Any other entity type stops generation with an ArgumentException.
                    default:
                        throw new ArgumentException("EntityType");
                }
            }
        }

        /// <summary>
        /// Reads the request's input query rather than NewQuery, so SetLevels' changes do not
        /// affect the result. Returns true only for a non-custom profit and loss query with no
        /// matrix criteria, periods included, totals shown and more than one current moment in the
        /// defined period.
        /// </summary>
        private bool HasIncludePeriodsTotalGroup()
        {
            QueryXml queryXml = OriginalQueryRequest.InputQueryXml;
            if (queryXml.IsProfitAndLoss() && !queryXml.IsFinanceCustom())
            {
                if (queryXml.Matrix?.CriteriaList == null
                    && queryXml.View.IncludePeriods
                    && !queryXml.View.HideTotal)
                {
                    return DefinedPeriod.CurrentMoments(DatabaseMetadata, UserNow).Count() > 1;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a modified copy, so the column's original data point is not changed. The end is
        /// replaced only when one is passed; default(DateTime) keeps the clone's end. Moments are
        /// built from year, month and day, so any time of day is dropped.
        /// </summary>
        private static DataPoint With(DataPoint dataPoint, string stream, DateTime start, DateTime end = default)
        {
            DataPoint clone = Clone(dataPoint);

            clone.Stream = new Stream(stream);
            clone.MomentStart = new Moment(start.Year, start.Month, start.Day);
            if (end != default)
            {
                clone.MomentEnd = new Moment(end.Year, end.Month, end.Day);
            }

            return clone;
        }

        /// <summary>
        /// Makes a deep copy by a Newtonsoft.Json round trip, so only what the serializer writes
        /// and reads carries over to the copy.
        /// </summary>
        private static DataPoint Clone(DataPoint dataPoint)
        {
            return JsonConvert.DeserializeObject<DataPoint>(JsonConvert.SerializeObject(dataPoint));
        }
    }
}
