/*
 * Post-processes report DataTables built from a QueryXml and derives the periods they cover.
 * Columns are matched to query columns by header text, and facts about the match are stored in the
 * column's ExtendedProperties. Forecast columns absorb their current-actual columns. AddNetProfit
 * inserts a row that AddNetProfitToOperatingBucket reads back by its Net Profit code. The
 * remaining methods pick budget moments, name a span of moments and list financial year ends.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Models;
using Dorlavex.Query.Extensions;
using Dorlavex.QueryModels;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace Dorlavex.Query.Finance.Utilities
{
    public static class FinanceUtilities
    {
        private const string BUDGET_MERGE_COLUMN_PATTERN = @"(^.*~~vStream:(\d+)~~)-\d+";

        /// <summary>
        /// ExtendedProperties is a Hashtable, so Add throws if "Group" is already present; running
        /// this twice on one table fails. The ignore list is rebuilt for every column.
        /// </summary>
        public static void AddColumnGroupings(QueryXml query, DataTable main)
        {
            foreach (DataColumn column in main.Columns)
            {
                if (ColumnsToIgnoreForCalculations(query).Contains(column.ColumnName))
                {
                    continue;
                }
                var matchingColumn = query.Columns.FirstOrDefault(x => x.Header == column.ColumnName);

                if (matchingColumn != null)
                {
                    column.ExtendedProperties.Add("Group", matchingColumn.Group);
                }
            }
        }

        /// <summary>
        /// Columns whose match has no MomentName get no entry, whereas AddColumnGroupings stores a
        /// group for every matched column.
        /// </summary>
        public static void AddColumnMomentNames(QueryXml query, DataTable main)
        {
            foreach (DataColumn column in main.Columns)
            {
                if (ColumnsToIgnoreForCalculations(query).Contains(column.ColumnName))
                {
                    continue;
                }
                var matchingColumn = query.Columns.FirstOrDefault(x => x.Header == column.ColumnName);

                if (matchingColumn?.MomentName != null)
                {
                    column.ExtendedProperties.Add("MomentName", matchingColumn.MomentName);
                }
            }
        }

        /// <summary>
        /// Nothing is skipped here, so a key column is flagged too if a forecast query column
        /// shares its header.
        /// </summary>
        public static void FlagForecastColumns(QueryXml query, DataTable main)
        {
            foreach (DataColumn column in main.Columns)
            {
                var matchingColumn = query.Columns.FirstOrDefault(x => x.Header == column.ColumnName);

                if (matchingColumn != null && matchingColumn.IsForecast)
                {
                    column.ExtendedProperties.Add("Forecast", true);
                }
            }
        }

        /// <summary>
        /// With a null query the view's property-list names are not ignored, so property columns
        /// with a matching header also get an AppendTo entry.
        /// </summary>
        public static void AddMergedColumns(QueryXml query, DataTable main)
        {
            foreach (DataColumn column in main.Columns)
            {
                if (ColumnsToIgnoreForCalculations(null).Contains(column.ColumnName))
                {
                    continue;
                }
                var matchingColumn = query.Columns.FirstOrDefault(x => x.Header == column.ColumnName);

                if (matchingColumn != null)
                {
                    column.ExtendedProperties.Add("AppendTo", matchingColumn.AppendTo);
                }
            }
        }

        /// <summary>
        /// Main needs at least two columns plus every summed column of pAndLSummary; each value is
        /// the column sum over rows whose Code is not null, and the row goes to the top.
        /// </summary>
        public static void AddNetProfit(DataTable main, DataTable pAndLSummary)
        {
            var dataRow = main.NewRow();
            dataRow[0] = "Operating";
            dataRow[1] = "Net Profit";

            var columnsToIgnore = ColumnsToIgnoreForCalculations();
            foreach (DataColumn column in pAndLSummary.Columns)
            {
                if (columnsToIgnore.Contains(column.ColumnName))
                {
                    continue;
                }

                dataRow[column.ColumnName] = pAndLSummary.Compute($"sum([{column.ColumnName}])", "[Code] is not null").ToString().ToDouble();
            }
            main.Rows.InsertAt(dataRow, 0);
        }

        /// <summary>
        /// Each Operating row gets, in every column but Code, the total of main's Net Profit rows
        /// added; every summary column must exist in main, and AddNetProfit's row matches only if
        /// main's second column is Code.
        /// </summary>
        public static void AddNetProfitToOperatingBucket(DataTable summary, DataTable main)
        {
            foreach (DataRow datarow in summary.Rows)
            {
                if (datarow["Code"].ToString() != "Operating")
                {
                    continue;
                }

                foreach (DataColumn column in summary.Columns)
                {
                    if (column.ColumnName == "Code")
                    {
                        continue;
                    }

                    var netProfit = main.Compute($"sum([{column.ColumnName}])", "[Code] ='Net Profit' ");
                    datarow[column] = netProfit.ToString().ToDouble() + datarow[column].ToString().ToDouble();
                }
            }
        }

        /// <summary>
        /// Only the Code and level columns the table has are checked; "###" is the code
        /// EntityUtilities gives unmatched child entities.
        /// </summary>
        public static void AdjustZeroEntityName(this DataTable table)
        {
            var columnsToIgnore = new List<string>();
            foreach (var column in ColumnsToIgnoreForCalculations())
            {
                if (table.Columns.Contains(column))
                {
                    columnsToIgnore.Add(column);
                }
            }
            foreach (var datarow in table.AsEnumerable())
            {
                foreach (var column in columnsToIgnore)
                {
                    if (datarow[column].ToString() == "###")
                    {
                        datarow[column] = "Suspense";
                    }
                }
            }
        }

        [Obsolete("Consider using Column class in this project before adding more references to this method")]
        public static List<string> ColumnsToIgnoreForCalculations(QueryXml query = null)
        {
            // Code and every level number are always present; with a query each property name of
            // the view is appended, duplicates kept.
            var output = new List<string> { "Code" };
            output.AddRange(Constants.AllPossibleLevelNumbersAsStrings);
            if (query != null)
            {
                foreach (var propertyList in query.View.PropertyLists)
                {
                    foreach (var property in propertyList.Properties)
                    {
                        output.Add(property.Name);
                    }
                }
            }
            return output;
        }

        public static void MergeForecastColumns(QueryXml query, DataTable main)
        {
            // partial blocks
            var partialColumns = query.Columns.Where(x => x.IsPartial);
            // Each partial header must exist in main: IndexOf returns -1 for a missing one and
            // RemoveAt then throws.
            foreach (var column in partialColumns)
            {
                int colIndex = main.Columns.IndexOf(column.Header);
                main.Columns.RemoveAt(colIndex);
            }

            // merge forecast columns
            var forecastColumns = query.Columns.Where(x => x.IsForecast);
            foreach (var forecastColumn in forecastColumns)
            {
                // Only the first current-actual column of the forecast's group is merged; a
                // forecast without one stays unchanged.
                var matchingCurrentActualColumn = query.Columns.FirstOrDefault(x => x.IsCurrentActual
                                                                                 && x.Group == forecastColumn.Group);
                if (matchingCurrentActualColumn != null)
                {
                    var indexOfForecastColumn = main.Columns.IndexOf(forecastColumn.Header);
                    var indexOfCurrentActualColumn = main.Columns.IndexOf(matchingCurrentActualColumn.Header);

                    foreach (DataRow row in main.Rows)
                    {
                        // Cells must parse as doubles; a forecast of 100 with an actual of 40
                        // becomes 140, then the actual column is dropped.
                        row[indexOfForecastColumn] =
                            double.Parse(row[indexOfForecastColumn].ToString())
                            + double.Parse(row[indexOfCurrentActualColumn].ToString());
                    }
                    
                    main.Columns.RemoveAt(indexOfCurrentActualColumn);
                }
            }
        }

        /// <summary>
        /// An explicit budget period wins; otherwise budget moments are used only when both
        /// BudgetStartActual and BudgetEndActual are set, else current moments.
        /// </summary>
        public static IEnumerable<Moment> BudgetMoments(
            QueryXml.Period budgetPeriod,
            DatabaseMetadata databaseMetadata,
            IDefinedPeriod definedPeriod,
            DateTime userNow)
        {
            if (budgetPeriod != null)
            {
                // The DateTime constructor throws if the period parts form no valid date.
                var budgetStart = new DateTime(budgetPeriod.StartYear, budgetPeriod.StartMonth, budgetPeriod.StartDay);
                var budgetEnd = new DateTime(budgetPeriod.EndYear, budgetPeriod.EndMonth, budgetPeriod.EndDay);
                return definedPeriod.GetMoments(databaseMetadata, budgetStart, budgetEnd).ToArray();
            }
            else if (definedPeriod.BudgetStartActual.HasValue && definedPeriod.BudgetEndActual.HasValue)
            {
                return definedPeriod.BudgetMoments(databaseMetadata, userNow);
            }
            else
            {
                return definedPeriod.CurrentMoments(databaseMetadata, userNow);
            }
        }

        /// <summary>
        /// A null or empty sequence gives (null, null); a single moment is returned as both start
        /// and end.
        /// </summary>
        public static (Moment, Moment) GetStartAndEndMoments(IEnumerable<Moment> moments)
        {
            var momentsList = moments?.ToList() ?? new List<Moment>();
            if (!momentsList.Any()) return (null, null);
            var sortedMoments = momentsList.OrderBy(m => m.Start).ToList();
            return (sortedMoments.First(), sortedMoments.Last());
        }

        /// <summary>
        /// Moments named Jan, Feb and Mar give "Jan-Mar".
        /// </summary>
        public static string GetPeriodName(IReadOnlyCollection<Moment> moments)
        {
            if (moments == null || moments.Count == 0)
                return "";
            if(moments.Count == 1)
                return moments.Single().Name;
            var (startMoment, endMoment) = GetStartAndEndMoments(moments);
            return startMoment.Name + "-" + endMoment.Name;
        }

        /// <summary>
        /// Returns every financial year end up to the last band end, oldest first.
        /// </summary>
        public static List<DateTime> GetFinancialYearEnds(IEnumerable<FinancialYearBand> bands, DateTime maxDate)
        {
            var bandDates = bands.Select(b => b.EndAt).OrderBy(d => d).ToList();
            if (!bandDates.Any())
                return new List<DateTime>();
            var lastKnownFinancialYearEnd = bandDates.Last();
            // A maxDate past the last known end replaces that end with one in the following year,
            // same month and day, clamped so 29 February becomes 28 February in a non-leap year.
            if (maxDate > lastKnownFinancialYearEnd)
            {
                var nextYear = maxDate.Year + 1;
                var nextDay = Math.Min(lastKnownFinancialYearEnd.Day, DateTime.DaysInMonth(nextYear, lastKnownFinancialYearEnd.Month));
                var nextPredictedYearEnd = new DateTime(nextYear, lastKnownFinancialYearEnd.Month, nextDay);
                bandDates = bandDates.Take(bandDates.Count - 1).Concat(new[] { nextPredictedYearEnd }).ToList();
            }
            // Each band spans from the previous band end, the first from Moment.Epoch; with ends
            // on 30 June of years 5 and 8, the second span steps back a year at a time to yield
            // years 6, 7 and 8.
            var yearStarts = new List<DateTime> { Moment.Epoch }.Concat(bandDates.Take(bandDates.Count - 1));
            return yearStarts
                .Zip(bandDates, (from, to) => (from, to))
                .SelectMany(tuple =>
                {
                    var dates = new List<DateTime>();
                    for (var i = tuple.to; i > tuple.from; i = i.AddYears(-1))
                    {
                        dates.Add(i);
                    }
                    return dates.OrderBy(d => d);
                })
                .ToList();
        }

        /// <summary>
        /// Brackets a name for a DataTable expression, escaping backslashes and closing brackets,
        /// so a]b becomes [a\]b].
        /// </summary>
        private static string DataTableExpressionColumnName(string columnName)
        {
            return $"[{columnName.Replace(@"\", @"\\").Replace("]", @"\]")}]";
        }
    }
}
