/*
 * Builds the output columns for a custom financial-statement query from the query's own columns.
 * Handle first copies each query column, giving any column without a format string a default
 * format taken from the view's first measure. If the query has a matrix, it then appends one extra
 * copy of every column for each matrix criteria. Last, each column is paired with the stream that
 * the command's variance stream selector picks from its budget mapping. Columns with no stream are
 * dropped, or rejected with an exception on balance sheets, and the rest get that stream. Every
 * stage copies columns by JSON round trip, so the query's own columns stay untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Models;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.QueryModels;
using static Dorlavex.QueryModels.QueryXml;
using Dorlavex.Query.MeasureFormatting;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
using Shared.CQS;
using XmlCriteria = Dorlavex.QueryModels.QueryXml.Criteria;
using Column = Dorlavex.QueryModels.QueryXml.Column;
using Stream = Dorlavex.QueryModels.QueryXml.Stream;

namespace Dorlavex.Query.QueryProcessing.Finance.Handlers
{
    public class GetFsCustomDataColumnsHandler : IQueryHandler<GetFsCustomDataColumns, IEnumerable<Column>>
    {
        public IEnumerable<Column> Handle(GetFsCustomDataColumns command)
        {
            var columns = GenerateColumns(
                command.OriginalQuery,
                command.DatabaseID,
                command.QueryUser,
                command.UserMeasureFormattingProvider,
                command.DatabaseMetadata);

            // add matrix columns if the query has a matrix
            if (command.OriginalQuery.HasMatrix())
            {
                // The matrix copies are made from the already formatted columns, so they inherit
                // the default format. Example: 3 columns and 2 criteria give 6 matrix columns, 9
                // in all, with the originals first.
                var matrixColumns = GenerateMatrixColumns(command.OriginalQuery.Matrix.CriteriaList, columns);
                columns.AddRange(matrixColumns);
            }

            // populate the columns with streams from budget mapping
            columns = PopulateColumnsWithStreamFromBudgetMapping(command, columns);

            return columns;
        }

        private List<Column> GenerateColumns(
            QueryXml originalQuery,
            int databaseId,
            Dorlavex.SharedModels.IAppUser queryUser,
            IUserMeasureFormattingProvider userMeasureFormattingProvider,
            DatabaseMetadata databaseMetadata)
        {
            var measureFormattingProvider = new MeasureFormattingProvider(databaseId, queryUser.ID, userMeasureFormattingProvider, new MetadataLookupHelper(databaseMetadata));
            // The view must have at least one measure, since First throws on an empty list; this
            // one format serves every column that lacks its own.
            var measureFormat = measureFormattingProvider.FindForUserDatabaseOrDefault(originalQuery.View.Measures.First().Name);

            return originalQuery.Columns.Select(original =>
            {
                // Clone the column so we do not change the original
                var column = JsonConvert.DeserializeObject<Column>(JsonConvert.SerializeObject(original));
                // A column with no Format object, or with a null FormatString, gets the default;
                // any string that is set, even an empty one, is kept.
                if (column.Format?.FormatString == null)
                {
                    column = new QueryXmlColumnBuilder(column).WithFormat(string.Empty, 0, measureFormat, false, 0, 0, true, true).Column;
                }

                return column;
            }).ToList();
        }

        /// <summary>
        /// Output is ordered criteria first: for criteria A and B over columns X and Y the result
        /// is AX, AY, BX, BY. Each copy's Group is the link of its criteria's first entity, so
        /// every criteria needs at least one entity.
        /// </summary>
        private List<Column> GenerateMatrixColumns(IEnumerable<XmlCriteria> criteriaList, List<Column> originalColumns)
        {
            var output = new List<Column>();
            foreach (XmlCriteria criteria in criteriaList)
            {
                foreach (Column originalColumn in originalColumns)
                {
                    // Clone the column so we do not change the original
                    var column = JsonConvert.DeserializeObject<Column>(JsonConvert.SerializeObject(originalColumn));
                    // The data point is rebuilt so MatrixCriteria can be set; any DataPoint member
                    // not assigned below keeps the new object's default.
                    var dataPoint = new DataPoint
                    {
                        Calendar = column.DataPointBase.Calendar,
                        CountMeasure = column.DataPointBase.CountMeasure,
                        DefaultPeriod = column.DataPointBase.DefaultPeriod,
                        DefaultType = column.DataPointBase.DefaultType,
                        DefinedPeriod = column.DataPointBase.DefinedPeriod,
                        DefinedPeriodID = column.DataPointBase.DefinedPeriodID,
                        Dimension = column.DataPointBase.Dimension,
                        IncludeInGlobalPeriod = column.DataPointBase.IncludeInGlobalPeriod,
                        IsDailyAverage = column.DataPointBase.IsDailyAverage,
                        Kind = column.DataPointBase.Kind,
                        MatrixCriteria = criteria,
                        Measure = column.DataPointBase.Measure,
                        MomentEnd = column.DataPointBase.MomentEnd,
                        MomentStart = column.DataPointBase.MomentStart,
                        PeriodType = column.DataPointBase.PeriodType,
                        Property = column.DataPointBase.Property,
                        Stream = column.DataPointBase.Stream,
                    };

                    // The column is rebuilt the same way, so only the members assigned below carry
                    // over; reference members such as Format are shared with the per-iteration
                    // copy, not with the input column.
                    var col = new Column
                    {
                        AppendTo = column.AppendTo,
                        BudgetMappingName = column.BudgetMappingName,
                        CustomCalculatedTotal = column.CustomCalculatedTotal,
                        DataPointBase = dataPoint,
                        DataPointList = column.DataPointList,
                        DataPointVariance = column.DataPointVariance,
                        Description = column.Description,
                        Expression = column.Expression,
                        Format = column.Format,
                        Group = criteria.Entities[0].Link,
                        Header = column.Header,
                        IsCategory = column.IsCategory,
                        IsCurrentActual = column.IsCurrentActual,
                        IsCurrentVarianceActual = column.IsCurrentVarianceActual,
                        IsForecast = column.IsForecast,
                        IsPartial = column.IsPartial,
                        IsPreviousActual = column.IsPreviousActual,
                        IsPriorPreviousActual = column.IsPriorPreviousActual,
                        IsStreamCurrentActual = column.IsStreamCurrentActual,
                        IsStreamVariance = column.IsStreamVariance,
                        IsStreamVarianceActual = column.IsStreamVarianceActual,
                        MomentName = column.MomentName,
                        PercentageVariance = column.PercentageVariance,
                        PeriodCount = column.PeriodCount,
                        PeriodName = column.PeriodName,
                        PropertyID = column.PropertyID,
                        Type = column.Type,
                    };
                    output.Add(col);
                }
            }

            return output;
        }

        private List<Column> PopulateColumnsWithStreamFromBudgetMapping(
            GetFsCustomDataColumns command,
            List<Column> columns)
        {
            // ToArray resolves a mapping and stream for every column up front, so an unknown
            // mapping name fails here even for a column that would later be dropped.
            var tuples = columns.Select(c => (c, command.VarianceStreamSelector(
                GetBudgetMapping(command.BudgetMappings, c.BudgetMappingName)))).ToArray();

            if (command.OriginalQuery.IsBalanceSheet())
            {
                // On balance-sheet queries, any column whose selector returns the no-selection
                // marker is an error; the message lists each offending mapping name once, e.g.
                // "Budget A, Budget B".
                var col = tuples.Where(tuple => tuple.Item2 == "_NONE__SELECTED_").ToArray();
                if (col.Any())
                {
                    var names = string.Join(", ", col.Select(t => t.c.BudgetMappingName).Distinct());
                    throw new Exception(Language.ThereIsNoBudgetData + " " + names);
                }
            }

            // On other queries such columns are removed silently; each remaining column is copied,
            // and its data point stream is replaced by the selected name.
            return tuples.Where(tuple => tuple.Item2 != "_NONE__SELECTED_")
                .Select(tuple =>
                {
                    // Clone the column so we do not change the original
                    var column = JsonConvert.DeserializeObject<Column>(JsonConvert.SerializeObject(tuple.Item1));
                    column.DataPointBase.Stream = new Stream { Name = tuple.Item2 };
                    return column;
                }).ToList();
        }

        /// <summary>
        /// The actuals marker gets a made-up mapping with fixed profit-and-loss and balance-sheet
        /// stream names; any other name must match exactly one list entry, since Single throws on
        /// none or several.
        /// </summary>
        private BudgetMapping GetBudgetMapping(IList<BudgetMapping> budgetMappings, string budgetMappingName)
        {
            if (budgetMappingName == "___ACTUALS___")
            {
                return new BudgetMapping()
                {
                    ProfitAndLossStream = "Profit and Loss",
                    BalanceSheetStream = "Balance Sheet",
                };
            }

            return budgetMappings.Single(mapping => mapping.Name == budgetMappingName);
        }
    }
}
