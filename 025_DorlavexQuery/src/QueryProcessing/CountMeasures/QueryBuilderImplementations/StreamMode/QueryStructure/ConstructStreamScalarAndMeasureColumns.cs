/*
 * Builds the ordered measure columns and one shared scalar collection for a stream-mode query.
 * Handle runs CreateColumnsForMeasure and then CreateColumnsForCountMeasure against the same
 * ScalarCollection, so scalars from both builders collect there in that order. For each measure, a
 * builder makes a column for the query's stream in the current period. For each variance stream,
 * it also makes a comparison column, a variance column and a percentage-variance column. A
 * variance stream whose name equals the query's stream is compared against the previous period,
 * and any other stream against the current period; Handle then interleaves both builders' results.
 */
using Dorlavex.Query.MeasureFormatting;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.Measures;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.Construction;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.ColumnGroups;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryColumns;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.StreamMode.QueryStructure.Construction;
using Dorlavex.QueryModels;
using Dorlavex.Database.Metadata;
using Dorlavex.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using Measure = Dorlavex.QueryModels.QueryXml.Measure;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.StreamMode.QueryStructure
{
    internal class ConstructStreamScalarAndMeasureColumns
    {
        /// <summary>
        /// Holds one builder's output: current-stream columns, plus per-variance-stream arrays
        /// indexed in the order of VarianceStreamNames.
        /// </summary>
        private class ColumnsContainer
        {
            internal List<MeasureColumn> CurrentStreamColumns { get; set; }
            /// <summary>
            /// One list per variance stream, holding that stream's comparison column for each
            /// measure.
            /// </summary>
            internal List<MeasureColumn>[] VarianceStreamColumns { get; set; }
            /// <summary>
            /// One list per variance stream, holding for each measure its variance column followed
            /// by its percentage-variance column.
            /// </summary>
            internal List<MeasureColumn>[] VarianceStreamVarianceColumns { get; set; }
        }


        /// <summary>
        /// Input for Handle; VarianceStreamNames lists the streams compared against StreamName and
        /// may include StreamName itself.
        /// </summary>
        internal class ConstructStreamScalarsAndMeasureColumnsQuery
        {
            internal IList<CountMeasure> CountMeasures { get; set; }
            internal int DimensionID { get; set; }
            internal MetadataLookupHelper MetadataLookup { get; set; }
            internal IList<Measure> Measures { get; set; }
            internal PeriodStartAndEnd CurrentPeriodStartAndEnd { get; set; }
            /// <summary>
            /// Used only when a variance stream's name equals StreamName; every other stream is
            /// compared in CurrentPeriodStartAndEnd.
            /// </summary>
            internal PeriodStartAndEnd PreviousPeriodStartAndEnd { get; set; }
            internal int PeriodTypeID { get; set; }
            internal string StreamName { get; set; }
            internal List<string> VarianceStreamNames { get; set; }
            internal IMeasureFormattingProvider MeasureFormattingProvider { get; set; }
        }

        internal class ConstructScalarsAndMeasureColumnsResult
        {
            internal List<MeasureColumn> MeasureColumns { get; set; }
            internal ScalarCollection Scalars { get; set; }
        }
        /// <summary>
        /// CURRENT and PREVIOUS name the two operands in count-measure variance expressions and the
        /// scalars bound to them; PREVIOUS is used for every comparison stream, even one read in
        /// the current period.
        /// </summary>
        private const string CURRENT = "Current";
        private const string PREVIOUS = "Previous";
        /// <summary>
        /// Format for every percentage-variance column, measure or count measure alike.
        /// </summary>
        private const string PERCENT_FORMAT = "0.00%";
        private const string COUNT = "Count";

        /// <summary>
        /// Example with measures M1, M2, count measure C and variance streams A, B: M1, M2 and C
        /// for the current stream; then A's M1, M2, C; then B's M1, M2, C; then A's M1 variance, M1
        /// %, M2 variance, M2 %, C variance, C %; then the same for B.
        /// </summary>
        internal ConstructScalarsAndMeasureColumnsResult Handle(ConstructStreamScalarsAndMeasureColumnsQuery query)
        {
            var col = new List<MeasureColumn>();
            var scal = new ScalarCollection();

            // Measure columns are built first, so their scalars enter the shared collection before
            // any count-measure scalars.
            var measureCols = CreateColumnsForMeasure(scal, query);
            var countCols = CreateColumnsForCountMeasure(scal, query);

            col.AddRange(measureCols.CurrentStreamColumns);
            col.AddRange(countCols.CurrentStreamColumns);

            // Both containers' arrays have length VarianceStreamNames.Count, so indexing countCols
            // with the measure container's index stays in range.
            for (var ix = 0; ix < measureCols.VarianceStreamColumns.Length; ix++)
            {
                col.AddRange(measureCols.VarianceStreamColumns[ix]);
                col.AddRange(countCols.VarianceStreamColumns[ix]);
            }

            for (var ix = 0; ix < measureCols.VarianceStreamVarianceColumns.Length; ix++)
            {
                col.AddRange(measureCols.VarianceStreamVarianceColumns[ix]);
                col.AddRange(countCols.VarianceStreamVarianceColumns[ix]);
            }

            return new ConstructScalarsAndMeasureColumnsResult
            {
                MeasureColumns = col,
                Scalars = scal
            };
        }

        private static ColumnsContainer CreateColumnsForMeasure(
            ScalarCollection scalars,
            ConstructStreamScalarsAndMeasureColumnsQuery query)
        {
            // With no variance streams both arrays are empty and only current-stream columns are
            // produced.
            var varianceCount = query.VarianceStreamNames.Count;

            var currentColumns = new List<MeasureColumn>();
            var varianceColumns = new List<MeasureColumn>[varianceCount];
            var varianceColumnsVariance = new List<MeasureColumn>[varianceCount];

            // Every slot is filled up front so the Add calls below never meet a null list, and an
            // empty slot still exists when there are no measures.
            for (var ix = 0; ix < varianceCount; ix++)
            {
                varianceColumns[ix] = new List<MeasureColumn>();
                varianceColumnsVariance[ix] = new List<MeasureColumn>();
            }

            foreach (var measure in query.Measures)
            {
                // The query's stream is always built for the current period, and its prefix gains
                // a marker when the same stream is also a variance stream, so its titles differ
                // from the previous-period copy.
                var currentStreamColumn = CreateMeasureColumn(
                    measure,
                    query,
                    scalars,
                    query.CurrentPeriodStartAndEnd,
                    GetColumnTitlePrefixForStreamInQuery(query),
                    query.StreamName,
                    StreamGroup.ForTitle);
                currentColumns.Add(currentStreamColumn);

                // ix tracks the position of varianceStream in VarianceStreamNames so each column
                // lands in that stream's list.
                var ix = 0;
                foreach (var varianceStream in query.VarianceStreamNames)
                {
                    var varianceStreamTitlePrefixAndPeriod = GetVarianceStreamTitlePrefixAndPeriod(varianceStream, query);

                    var varianceStreamColumn = CreateMeasureColumn(measure,
                                                                   query,
                                                                   scalars,
                                                                   varianceStreamTitlePrefixAndPeriod.Period,
                                                                   varianceStreamTitlePrefixAndPeriod.TitlePrefix,
                                                                   varianceStream,
                                                                   StreamGroup.ForTitle);
                    varianceColumns[ix].Add(varianceStreamColumn);

                    // Example: prefix "Web" and measure "Sales" give "Web" followed by
                    // VarianceGroup.ForTitle("Sales").
                    var varianceValueColumn = varianceStreamTitlePrefixAndPeriod.TitlePrefix +
                                              VarianceGroup.ForTitle(measure.Name);
                    // The variance expressions take the current column's base expression and the
                    // scalars it references, and the comparison column is not passed here.
                    var varianceValueColumnBaseExpression = VarianceBaseExpressionFactory.CreateVarianceBaseExpressionForCalculatedMeasures(currentStreamColumn.BaseExpression, currentStreamColumn.ReferencedScalars);
                    // The variance column keeps the current column's measure ID and format; the
                    // percentage column below keeps the ID but uses PERCENT_FORMAT.
                    var varianceMeasureColumn = MeasureColumn.NewMeasureColumn(varianceValueColumn,
                                                                          currentStreamColumn.MeasureID,
                                                                          varianceValueColumnBaseExpression, currentStreamColumn.Format);

                    var percentageVarianceValueColumn = varianceStreamTitlePrefixAndPeriod.TitlePrefix +
                                                        PercentageVarianceGroup.ForTitle(measure.Name);
                    var percentageVarianceValueColumnBaseExpression = VarianceBaseExpressionFactory.CreatePercentVarianceBaseExpressionForCalculatedMeasures(currentStreamColumn.BaseExpression, currentStreamColumn.ReferencedScalars);
                    var percentageVarianceMeasureColumn = MeasureColumn.NewMeasureColumn(percentageVarianceValueColumn,
                                                                          currentStreamColumn.MeasureID,
                                                                          percentageVarianceValueColumnBaseExpression, PERCENT_FORMAT);

                    // Creates and adds the scalars for this comparison from all four columns, so
                    // it runs only after the two variance columns exist.
                    VarianceScalars.CreateAndAddScalars(
                        currentStreamColumn,
                        varianceStreamColumn,
                        varianceMeasureColumn,
                        percentageVarianceMeasureColumn);

                    varianceColumnsVariance[ix].Add(varianceMeasureColumn);
                    varianceColumnsVariance[ix].Add(percentageVarianceMeasureColumn);

                    // Advanced at the end so the next variance stream writes to the next list.
                    ix++;
                }
            }

            return new ColumnsContainer
            {
                CurrentStreamColumns = currentColumns,
                VarianceStreamColumns = varianceColumns,
                VarianceStreamVarianceColumns = varianceColumnsVariance,
            };
        }

        /// <summary>
        /// Same layout as CreateColumnsForMeasure, but titles read "Count (name)". The variance
        /// expressions use the fixed operand names CURRENT and PREVIOUS rather than a measure
        /// expression.
        /// </summary>
        private static ColumnsContainer CreateColumnsForCountMeasure(
            ScalarCollection scalars,
            ConstructStreamScalarsAndMeasureColumnsQuery query
            )
        {
            var varianceCount = query.VarianceStreamNames.Count;

            var currentColumns = new List<MeasureColumn>();
            var varianceColumns = new List<MeasureColumn>[varianceCount];
            var varianceColumnsVariance = new List<MeasureColumn>[varianceCount];

            for (var ix = 0; ix < varianceCount; ix++)
            {
                varianceColumns[ix] = new List<MeasureColumn>();
                varianceColumnsVariance[ix] = new List<MeasureColumn>();
            }

            foreach (var countMeasure in query.CountMeasures)
            {
                var currentStreamColumn = CreateCountMeasureColumn(
                    countMeasure,
                    query,
                    scalars,
                    query.CurrentPeriodStartAndEnd,
                    GetColumnTitlePrefixForStreamInQuery(query),
                    query.StreamName,
                    StreamGroup.ForTitle);
                currentColumns.Add(currentStreamColumn);

                var ix = 0;
                foreach (var varianceStream in query.VarianceStreamNames)
                {
                    var varianceStreamTitlePrefixAndPeriod = GetVarianceStreamTitlePrefixAndPeriod(varianceStream, query);


                    var varianceStreamColumn = CreateCountMeasureColumn(countMeasure,
                                                                        query,
                                                                        scalars,
                                                                        varianceStreamTitlePrefixAndPeriod.Period,
                                                                        varianceStreamTitlePrefixAndPeriod.TitlePrefix,
                                                                        varianceStream,
                                                                        StreamGroup.ForTitle);
                    varianceColumns[ix].Add(varianceStreamColumn);

                    // Example: prefix "Web" and count measure "Region" give "Web" followed by
                    // VarianceGroup.ForTitle("Count (Region)").
                    var varianceValueColumn = varianceStreamTitlePrefixAndPeriod.TitlePrefix +
                                              VarianceGroup.ForTitle(COUNT + " (" + countMeasure.Name + ")");
                    var varianceValueColumnBaseExpression = VarianceBaseExpressionFactory.CreateVarianceBaseExpression(CURRENT, PREVIOUS);
                    var varianceMeasureColumn = MeasureColumn.NewMeasureColumn(varianceValueColumn,
                                                                          currentStreamColumn.MeasureID,
                                                                          varianceValueColumnBaseExpression, currentStreamColumn.Format);
                    // Binds CURRENT to the current-stream column and PREVIOUS to the comparison
                    // column; the percentage column gets the same two bindings below.
                    CountMeasureScalars.CreateAndAddCountMeasureScalar(varianceMeasureColumn, currentStreamColumn, CURRENT);
                    CountMeasureScalars.CreateAndAddCountMeasureScalar(varianceMeasureColumn, varianceStreamColumn, PREVIOUS);

                    var percentageVarianceValueColumn = varianceStreamTitlePrefixAndPeriod.TitlePrefix +
                                                        PercentageVarianceGroup.ForTitle(COUNT + " (" + countMeasure.Name + ")");
                    var percentageVarianceValueColumnBaseExpression = VarianceBaseExpressionFactory.CreatePercentVarianceBaseExpression(CURRENT, PREVIOUS);
                    var percentageVarianceMeasureColumn = MeasureColumn.NewMeasureColumn(percentageVarianceValueColumn,
                                                                          currentStreamColumn.MeasureID,
                                                                          percentageVarianceValueColumnBaseExpression, PERCENT_FORMAT);


                    CountMeasureScalars.CreateAndAddCountMeasureScalar(percentageVarianceMeasureColumn, currentStreamColumn, CURRENT);
                    CountMeasureScalars.CreateAndAddCountMeasureScalar(percentageVarianceMeasureColumn, varianceStreamColumn, PREVIOUS);

                    varianceColumnsVariance[ix].Add(varianceMeasureColumn);
                    varianceColumnsVariance[ix].Add(percentageVarianceMeasureColumn);

                    ix++;
                }
            }

            return new ColumnsContainer
            {
                CurrentStreamColumns = currentColumns,
                VarianceStreamColumns = varianceColumns,
                VarianceStreamVarianceColumns = varianceColumnsVariance,
            };
        }

        /// <summary>
        /// Example: StreamName "Sales" with VarianceStreamNames ["Sales", "Web"] gives "Sales
        /// (~~Current~~)", and with ["Web"] gives just "Sales".
        /// </summary>
        internal static string GetColumnTitlePrefixForStreamInQuery(ConstructStreamScalarsAndMeasureColumnsQuery query)
        {
            return (query.VarianceStreamNames.Contains(query.StreamName)
                        ? query.StreamName + " (~~Current~~)"
                        : query.StreamName);
        }

        /// <summary>
        /// Builds a request from the query, period, prefix and shared scalars, then turns it into a
        /// column with MeasureColumnFactory; the title comes from getTitle applied to the prefix
        /// and measure name.
        /// </summary>
        internal static MeasureColumn CreateMeasureColumn(
            Measure queryMeasure,
            ConstructStreamScalarsAndMeasureColumnsQuery query,
            ScalarCollection scalars,
            PeriodStartAndEnd period,
            string columnPrefix,
            string streamName,
            Func<string, string, string> getTitle)
        {
            var measureColumnRequest = MeasureColumnRequestFactory.CreateMeasureColumn(
                queryMeasure,
                query,
                scalars,
                period,
                columnPrefix,
                streamName,
                getTitle);

            return MeasureColumnFactory.Create(measureColumnRequest);
        }

        /// <summary>
        /// Count-measure version of CreateMeasureColumn, using the count request and
        /// CountMeasureColumnFactory.
        /// </summary>
        internal static MeasureColumn CreateCountMeasureColumn(
            CountMeasure queryCountMeasure,
            ConstructStreamScalarsAndMeasureColumnsQuery query,
            ScalarCollection scalars,
            PeriodStartAndEnd period,
            string columnPrefix,
            string streamName,
            Func<string, string, string> getTitle)
        {
            var countMeasureColumnRequest = MeasureColumnRequestFactory.CreateCountMeasureColumn(
                queryCountMeasure,
                query,
                scalars,
                period,
                columnPrefix,
                streamName,
                getTitle);

            return CountMeasureColumnFactory.Create(countMeasureColumnRequest);
        }

        internal class VarianceStreamTitlePrefixAndPeriod
        {
            internal string TitlePrefix { get; set; }
            internal PeriodStartAndEnd Period { get; set; }
        }

        /// <summary>
        /// Example: StreamName "Sales" with variance streams "Sales" and "Web". "Sales" yields
        /// prefix "Sales (~~Previous~~)" with PreviousPeriodStartAndEnd, and "Web" yields prefix
        /// "Web" with CurrentPeriodStartAndEnd. Matching is exact string equality.
        /// </summary>
        internal static VarianceStreamTitlePrefixAndPeriod GetVarianceStreamTitlePrefixAndPeriod(string varianceStreamName,
                                                                    ConstructStreamScalarsAndMeasureColumnsQuery query)
        {
            return new VarianceStreamTitlePrefixAndPeriod
            {
                TitlePrefix = ((varianceStreamName == query.StreamName)
                                      ? (varianceStreamName + " (~~Previous~~)")
                                      : varianceStreamName),
                Period = ((varianceStreamName == query.StreamName)
                                    ? query.PreviousPeriodStartAndEnd
                                    : query.CurrentPeriodStartAndEnd)
            };
        }
    }
}
