/*
 * Prepares count-measure query results for display. It renames result columns from their SQL names
 * to their titles and, when the view asks for a summary, replaces the tables with a single row of
 * total, average, minimum, maximum and count per measure. Handle always renames first, since every
 * later lookup reads columns by title. The total table is then emptied and rebuilt as the summary
 * table, and the detail table is cleared and given the same columns. Finally the result's
 * formatting list is reset to one format per summary column.
 */
using System.Data;
using System.Linq;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryColumns;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SummaryResults;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations
{
    internal class ProcessCountMeasuresResultForDisplay : ICommandHandler<ProcessCountMeasureResultForDisplayCommand>
    {
        /// <summary>
        /// Variance and Stream modes summarize every measure column, and any other mode with a
        /// summary summarizes only the first measure column. Without a summary, only the renaming
        /// happens.
        /// </summary>
        public void Handle(ProcessCountMeasureResultForDisplayCommand command)
        {
            this.SetTitlesForResult(command);

            if (!command.Query.View.Summary)
            {
                return;
            }

            if (command.Query.View.Mode == "Variance" || command.Query.View.Mode == "Stream")
            {
                this.SetSummaryVarianceResult(command);
                return;
            }

            this.SetSummaryResult(command);
        }
        #region Main processing methods

        #region Helper methods

        /// <summary>
        /// Replaces all destination columns with fresh columns of the same names and types, so the
        /// two tables end up with matching schemas without sharing column objects.
        /// </summary>
        private static void CopyColumnsAcross(DataTable sourceTable, DataTable destinationTable)
        {
            destinationTable.Columns.Clear();
            foreach (DataColumn column in sourceTable.Columns)
            {
                destinationTable.Columns.Add(
                    new DataColumn
                    {
                        ColumnName = column.ColumnName,
                        DataType = column.DataType,
                    }
                );
            }
        }

        /// <summary>
        /// Adds five entries in the order the summary columns are added: the measure format for
        /// total, average, min and max, then #,##0 for the count. With format 0.00 this appends
        /// 0.00 four times, then #,##0.
        /// </summary>
        private static void AppendFormattingForSummaryResult(IQueryBuilderResult result, MeasureColumn measureColumn)
        {
            var formattingForAllColumns = Enumerable.Repeat(measureColumn.Format, 4).ToList(); // All intermediate values are formatted as the measure column; the last is an int
            formattingForAllColumns.Add("#,##0");
            foreach (var format in formattingForAllColumns)
            {
                result.Formatting.Add(format);
            }
        }

        /// <summary>
        /// Starts the formatting list afresh, creating it when null, so only the single summary
        /// measure's five formats remain.
        /// </summary>
        private static void SetFormattingForSummaryResult(IQueryBuilderResult result, MeasureColumn measureColumn)
        {
            // clear the formatting first
            if (result.Formatting == null)
            {
                result.Formatting = new System.Collections.Generic.List<string>();
            }
            else
            {
                result.Formatting.Clear();
            }

            AppendFormattingForSummaryResult(result, measureColumn);
        }
        #endregion

        #region Enrichment Methods for DataTables

        /// <summary>
        /// Replaces SqlNames with Titles in column fields for Aggregate and
        /// Total DataTables.
        /// </summary>
        private void SetTitlesForResult(ProcessCountMeasureResultForDisplayCommand command)
        {
            this.SetTitlesForColumns(command.CountMeasuresResult, command.Result.QueryStructure);
            this.SetTitlesForColumns(command.CountMeasuresTotalResult, command.Result.QueryStructure);
        }

        /// <summary>
        /// Replaces SqlNames with Titles in column fields based on the given
        /// QueryStructure.
        /// </summary>
        private void SetTitlesForColumns(DataTable result, OverallQueryStructure queryStructure)
        {
            foreach (var propertyColumn in queryStructure.PropertyColumns)
            {
                // Each SqlName must be a column in the table; a missing name makes the indexer
                // return null and the rename throw.
                result.Columns[propertyColumn.SqlName].ColumnName = propertyColumn.Title;
            }

            foreach (var measureColumn in queryStructure.MeasureColumns)
            {
                result.Columns[measureColumn.SqlName].ColumnName = measureColumn.Title;
            }
        }

        /// <summary>
        /// Returns zeros for an empty table. Otherwise it scans every row once, starting min and
        /// max from row 0; values 5, 2 and 9 give (3, 2, 9).
        /// </summary>
        private (int Rows, double Min, double Max) GetMinMaxAndCount(DataRowCollection rows, string column)
        {
            if (rows.Count == 0)
            {
                return (Rows: 0, Min: 0, Max: 0);
            }

            var min = System.Convert.ToDouble(rows[0][column]);
            var max = System.Convert.ToDouble(rows[0][column]);
            var rowCount = rows.Count;
            for (var i = 0; i < rowCount; i++) // This loops through once.
            {
                var value = System.Convert.ToDouble(rows[i][column]);

                if (value < min)
                {
                    min = value;
                }

                if (value > max)
                {
                    max = value;
                }
            }

            return (Rows: rowCount, Min: min, Max: max);
        }

        /// <summary>
        /// Summarizes only the first measure column, reading it by title, so the titles must
        /// already be set.
        /// </summary>
        private void SetSummaryResult(ProcessCountMeasureResultForDisplayCommand command)
        {
            var firstColumn = command.Result.QueryStructure.MeasureColumns.First();
            var firstTitle = firstColumn.Title;
            // The grand total is read here, before the total table is cleared below, because
            // clearing loses it.
            var totalValueForCounts = System.Convert.ToDouble(
                command.CountMeasuresTotalResult.Rows[0][firstTitle]
            );
            // The total table is reused as the summary table: its columns and rows are removed and
            // the five summary columns added.
            var summaryMeasureTable = command.CountMeasuresTotalResult;
               summaryMeasureTable.Columns.Clear();
               summaryMeasureTable.Clear();

            var summaryColumns = new SummaryColumnsForQueryFactory().Handle(
                new SummaryColumnsForQueryFactoryQuery
                {
                    Query = command.Query,
                    MeasureColumn = firstColumn,
                }
            );
            var total = summaryColumns.Total;
            var average = summaryColumns.Average;
            var min = summaryColumns.Min;
            var max = summaryColumns.Max;
            var count = summaryColumns.Count;
            var (rows, minimum, maximum) = this.GetMinMaxAndCount(
                command.CountMeasuresResult.Rows,
                firstTitle
            );
            // Average is the grand total divided by the number of detail rows, so 120 over 4 rows
            // gives 30; with no rows it is 0 instead of a division by zero.
            var averageValueForCounts = rows == 0
                                            ? 0
                                            : totalValueForCounts / rows;

            var columns = summaryMeasureTable.Columns;
            columns.Add(total);
            columns.Add(average);
            columns.Add(min);
            columns.Add(max);
            columns.Add(count);

            // Gives the detail table the summary schema; its rows are cleared at the end, leaving
            // it empty with matching columns.
            CopyColumnsAcross(summaryMeasureTable, command.CountMeasuresResult);

            var newSummaryMeasureRow = summaryMeasureTable.NewRow();
            newSummaryMeasureRow[total] = totalValueForCounts;
            newSummaryMeasureRow[average] = averageValueForCounts;
            newSummaryMeasureRow[min] = minimum;
            newSummaryMeasureRow[max] = maximum;
            newSummaryMeasureRow[count] = rows;
            summaryMeasureTable.Rows.Add(newSummaryMeasureRow);

            SetFormattingForSummaryResult(command.Result, firstColumn);

            // We want to set the result to have one row for the total. This has been done by taking the summary measures table (which is slightly confusingly named),
            // and making it so that it has the desired format for both cases - so we actually no longer need the Count Measures Result table.
            command.CountMeasuresResult.Clear();
        }

        /// <summary>
        /// Builds one summary row with five columns per measure column, all side by side in the
        /// total table, and appends five formats per measure in the same order. Two measures
        /// therefore give ten columns and ten formats.
        /// </summary>
        private void SetSummaryVarianceResult(ProcessCountMeasureResultForDisplayCommand command)
        {
            // Every measure's total is copied out of the first total row first, because the table
            // is cleared before any summary column is filled.
            var totalValuesRow = command.CountMeasuresTotalResult.Rows[0];
            System.Collections.Generic.IDictionary<string, double> totalValuesForColumns =
                new System.Collections.Generic.Dictionary<string, double>();
            foreach (var measureColumn in command.Result.QueryStructure.MeasureColumns)
            {
                var title = measureColumn.Title;
                var total = System.Convert.ToDouble(totalValuesRow[title]);
                totalValuesForColumns[title] = total;
            }

            var summaryDataTable = command.CountMeasuresTotalResult;
            summaryDataTable.Columns.Clear();
            summaryDataTable.Clear();
            var newRow = summaryDataTable.NewRow();

            // Have to clear formatting in case we've already added formatting for the first row.
            command.Result.Formatting?.Clear();
            // The list was cleared above and is created here if null, so the loop's appends start
            // from an empty list.
            command.Result.Formatting = command.Result.Formatting ?? new System.Collections.Generic.List<string>();

            foreach (var measureColumn in command.Result.QueryStructure.MeasureColumns)
            {
                var title = measureColumn.Title;
                var totalValue = totalValuesForColumns[title];

                // The summary columns for every measure go into one table, so the names the
                // factory gives must differ between measures or Columns.Add rejects the duplicate.
                var summaryColumns = new SummaryColumnsForQueryFactory().Handle(
                    new SummaryColumnsForQueryFactoryQuery
                    {
                        Query = command.Query,
                        MeasureColumn = measureColumn,
                    }
                );
                var total = summaryColumns.Total;
                var average = summaryColumns.Average;
                var min = summaryColumns.Min;
                var max = summaryColumns.Max;
                var count = summaryColumns.Count;
                var minMaxCountOfMeasureValues = this.GetMinMaxAndCount(
                    command.CountMeasuresResult.Rows,
                    title
                );
                var counts = minMaxCountOfMeasureValues.Rows;
                var localMinimum = minMaxCountOfMeasureValues.Min;
                var localMaximum = minMaxCountOfMeasureValues.Max;
                // Same per-measure average as the single-measure path: this measure's total
                // divided by the detail row count, or 0 with no rows.
                var averageValueForCounts = counts == 0 ? 0 : totalValue / counts;

                var summaryColumnsCollection = summaryDataTable.Columns;
                summaryColumnsCollection.Add(total);
                summaryColumnsCollection.Add(average);
                summaryColumnsCollection.Add(min);
                summaryColumnsCollection.Add(max);
                summaryColumnsCollection.Add(count);

                newRow[total] = totalValue;
                newRow[average] = averageValueForCounts;
                newRow[min] = localMinimum;
                newRow[max] = localMaximum;
                newRow[count] = counts;

                AppendFormattingForSummaryResult(command.Result, measureColumn);
            }

            // Added after the loop, once every measure has filled its five cells.
            summaryDataTable.Rows.Add(newRow);

            // Unlike the single-measure path, the detail rows are removed before its columns are
            // replaced with the summary schema.
            command.CountMeasuresResult.Clear();
            CopyColumnsAcross(summaryDataTable, command.CountMeasuresResult);
        }
        #endregion

        #endregion
    }
}
