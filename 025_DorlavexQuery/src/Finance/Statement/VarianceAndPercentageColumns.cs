using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.FS.Models;
using Dorlavex.Query.Finance.CustomColumns;

namespace Dorlavex.Query.Finance.Statement
{
    /// <summary>
    /// Inserts a variance and a variance-percent column after each compared measure column, and
    /// keeps the format list aligned with the column ordinals.
    /// </summary>
    internal class VarianceAndPercentageColumns
    {
        public static readonly string VARIANCE_VALUE_PREFIX = "Δ";
        public static readonly string VARIANCE_PERCENT_SUFFIX = "~~Variance %~~";
        
        private readonly DataTable _queryResultTable;
        private readonly IEnumerable<Column> _baseMeasureColumns; 
        private readonly List<string> _formatList;
        private readonly bool _addFormatting;
        private readonly bool _withEachColumns;
        private const string NON_PERIOD = "NO_PERIOD";
        private readonly StatementWithDetails _statement;
        private readonly IQueryFlags _queryFlags;

        internal VarianceAndPercentageColumns(
            DataTable queryResultTable,
            IEnumerable<Column> baseMeasureColumns,
            List<string> formatList,
            bool addFormatting,
            bool withEachColumns,
            StatementWithDetails statement, 
            IQueryFlags queryFlags)
        {
            _queryResultTable = queryResultTable ?? throw new ArgumentNullException(nameof(queryResultTable));
            _baseMeasureColumns = baseMeasureColumns ?? throw new ArgumentNullException(nameof(baseMeasureColumns));
            _formatList = formatList ?? throw new ArgumentNullException(nameof(formatList));
            _addFormatting = addFormatting;
            _withEachColumns = withEachColumns;
            _statement = statement ?? throw new ArgumentNullException(nameof(statement));
            _queryFlags = queryFlags ?? throw new ArgumentNullException(nameof(queryFlags));
        }

        /// <summary>
        /// Adding the variance and variance percent measure columns, Formatting and calculations
        /// </summary>
        internal void ApplyInPlace()
        {
            // grouped by the base measure.
            // each grouping will have the base measure
            // and its comparison measures
            var baseMeasureGroups = _baseMeasureColumns.GroupBy(c =>
                {
                    // Names containing '|' are grouped by the text before the first '|'. Names
                    // without one all share the NO_PERIOD group.
                    var split = c.ColumnName.Split('|');
                    return split.Length > 1 ? split[0] : NON_PERIOD;
                }, 
                (period, cols) => 
                {
                    var cs = cols.ToList();
                    // The first column in each group is the base and the rest are compared against
                    // it, so input order matters. A group with only one column adds nothing.
                    var baseCol = cs.First(); 
                    var others = cs.Skip(1).ToList();
                    return (Period: period, Main: baseCol, Others: others);

                });
             
            foreach (var (_, baseMeasure, varianceStreams) in baseMeasureGroups)
            {
                // stream == base measure column
                // this will be used for the insert index use the below variables
                var streamColIndex = _queryResultTable.Columns.IndexOf(baseMeasure.ColumnName);
                // measure columns count. this will tell how many stream is used if there is a comparison
                var varianceStreamsCount = varianceStreams.Count;
                // iterate to adjust position
                var iteration = 0; 
                
                foreach (var comparison in varianceStreams)
                {
                    // Create the 2 new columns
                    var varianceColumn = GetDataColumnVariance(comparison.ColumnName);
                    var variancePercentColumn = GetDataColumnVariancePercent(comparison.ColumnName, varianceColumn.ColumnName);
                    // The columns are appended first and then moved with SetOrdinal, which shifts
                    // every later column one place to the right.
                    _queryResultTable.Columns.AddRange(new[]
                    {
                        varianceColumn,
                        variancePercentColumn
                    });
                    
                    // get the correct position where to add the column
                    var streamVarianceColIndex = GetVarianceColumnIndex(
                        streamColIndex,
                        varianceStreamsCount,
                        iteration,
                        _queryResultTable.Columns.IndexOf(comparison.ColumnName));
                    
                    // The percent column always sits directly after its variance column.
                    var streamPercentageColIndex = streamVarianceColIndex + 1;
                    
                    varianceColumn.SetOrdinal(streamVarianceColIndex);
                    variancePercentColumn.SetOrdinal(streamPercentageColIndex);
                        
                    // Inserting formatting options in the right position
                    if (_addFormatting)
                    {
                        // This must use the same indexes as SetOrdinal so that _formatList keeps
                        // one entry per column. The variance column reuses the base column's
                        // format.
                        _formatList.Insert(streamVarianceColIndex, _formatList[streamColIndex]);
                        _formatList.Insert(streamPercentageColIndex, "#,##0.00%");
                    }

                    // Complete the calculation of the variance and its variance percent 
                    CalculateResultsForCurrentGroup(baseMeasure, comparison, varianceColumn, variancePercentColumn);
                    
                    // Each pass adds two columns, so the next pair lands two places further right.
                    iteration++; // iterate to correct position
                }
            }
        }

        /// <summary>
        /// When not in each-columns mode, the pairs go after the base and all of its comparisons.
        /// For example, a base at index 2 with 2 comparisons places the pairs at 5 and then 7. In
        /// each-columns mode, a pair goes straight after its comparison column.
        /// </summary>
        private int GetVarianceColumnIndex(int streamColIndex, int varianceStreamsCount, int iteration, int baseColIndex)
        {
            if(!_withEachColumns)
            {
                return streamColIndex + varianceStreamsCount + (iteration * 2) + 1;                
            }
            else
            {
                return baseColIndex + 1;
            }
        }

        /// <summary>
        /// Both measure columns are cast to double, so a DBNull cell throws InvalidCastException.
        /// The variance is the first column's value minus the second column's value.
        /// </summary>
        private void CalculateResultsForCurrentGroup(IColumn comparisonColumn, IColumn baseColumn, DataColumn varianceColumn, DataColumn variancePercentColumn)
        {
            // calculate per row
            foreach (DataRow row in _queryResultTable.AsEnumerable())
            {
                var comparisonValue = (double)row[comparisonColumn.ColumnName];
                var baseValue = (double)row[baseColumn.ColumnName];

                var (variance, percentage) = CalculateVarianceAndVariancePercentage(comparisonValue, baseValue, row, _queryFlags.IsFSInverseVariance, _statement);

                // assign result on its column
                row[varianceColumn] = variance;
                row[variancePercentColumn] = percentage;
            }
        }

        /// <summary>
        /// For example, 120 against 100 gives (20, 20). When lower is better and inversion is
        /// enabled, it gives (-20, -20).
        /// </summary>
        public static (double, double) CalculateVarianceAndVariancePercentage(double comparisonValue, double baseValue, DataRow row, bool isFsInverseVarianceEnabled, StatementWithDetails statementWithDetails)
        {
            bool shouldInverseVariance = ShouldInverseVariance(row, isFsInverseVarianceEnabled, statementWithDetails);
            
            var varianceResult = comparisonValue - baseValue;
            // add this as a specific use case of infinity
            // This happens when the columns being compared are 2 unit period and calling FindVariance function
            // The error being thrown was Finance.Statements : Arithmetic operation resulted in an overflow.
            if (double.IsInfinity(comparisonValue) || double.IsInfinity(baseValue) || double.IsNegativeInfinity(comparisonValue) || double.IsNegativeInfinity(baseValue))
            {
                return (varianceResult, 0);
            }

            // The zero tests use values rounded to two decimals. A base of 0.004 therefore counts
            // as zero and yields 0, 100 or -100 instead of a huge ratio.
            var roundedComparisonValue = Math.Round(comparisonValue, 2);
            var roundedBaseValue = Math.Round(baseValue, 2);

            double percentageResult;

            if (roundedComparisonValue == 0 && roundedBaseValue == 0)
            {
                percentageResult = 0;
            }
            else if (roundedComparisonValue > 0 && roundedBaseValue == 0)
            {
                percentageResult = 100;
            }
            else if (roundedComparisonValue < 0 && roundedBaseValue == 0)
            {
                percentageResult = -100;
            }
            else
            {
                // Variance is multipled by 100 so it shows as a percentage and not a decimal, and takes absolute value of baseValue 
                // Otherwise - signs will be introduced into the final percentage erroneously.
                // 0 baseValue do cause exception : Arithmetic operation resulted in an overflow.
                percentageResult = varianceResult / Math.Abs(baseValue) * 100;
            }

            if (!shouldInverseVariance)
            {
                return (varianceResult, percentageResult);
            }
            else
            {
                // Both values are flipped together, so the percent keeps the same sign as the
                // variance.
                return (varianceResult * -1, percentageResult * -1);
            }
        }

        private static bool ShouldInverseVariance(DataRow row, bool isFsInverseVarianceEnabled, StatementWithDetails statementWithDetails)
        {
            if(!isFsInverseVarianceEnabled)
            {
                return false;
            }

            // The first cell is cast to string and matched against the detail names, so a
            // non-string value throws. When no detail matches, nothing is flipped.
            object rowId = row[0]; // row[1] being the name does not work on FS Library
            var statementDetail = statementWithDetails.Details.FirstOrDefault(detail => detail.Name == (string)rowId);
            return statementDetail?.LowerIsBetter ?? false;
        }


        private static DataColumn GetDataColumnVariance(string baseColumnName)
        {
            var derivedQuery = new GetDerivedFsColumnsHeaderQuery()
            {
                BaseHeader = baseColumnName,
                TitleOrSymbol = VARIANCE_VALUE_PREFIX,
                IsVariance = true
            };

            // The header and period come from the shared derived-header handler, so names match
            // the other derived columns.
            var columnHeader = new GetDerivedFsColumnsHeader().Handle(derivedQuery);

            var col = new DataColumn()
            {
                ColumnName = columnHeader.ColumnName,
                DataType = typeof(double),
            };

            if (!string.IsNullOrEmpty(columnHeader.Period))
            {
                // Group is set only when the header has a period.
                col.ExtendedProperties.Add("Group", columnHeader.Period);
            }

            col.ExtendedProperties.Add("IsVariance", true);
            return col;
        }


        private static DataColumn GetDataColumnVariancePercent(string baseColumnName, string varianceColumnName)
        {
            // We build a query so as to handle the days fsdatesource case        
            var titleOrSymbol = VARIANCE_PERCENT_SUFFIX;
            var derivedQuery = new GetDerivedFsColumnsHeaderQuery()
            {
                BaseHeader = baseColumnName,
                TitleOrSymbol = titleOrSymbol,
                IsVariancePercent = true
            };
            var columnHeader = new GetDerivedFsColumnsHeader().Handle(derivedQuery);

            var col = new DataColumn()
            {
                ColumnName = columnHeader.ColumnName,
                DataType = typeof(double),
            };

            if (!string.IsNullOrEmpty(columnHeader.Period))
            {
                col.ExtendedProperties.Add("Group", columnHeader.Period);
            }

            // AppendTo links the percent column to its variance column by name.
            col.ExtendedProperties.Add("AppendTo", varianceColumnName);
            col.ExtendedProperties.Add("IsVariancePercent", true);

            return col;
        }
    }
}
