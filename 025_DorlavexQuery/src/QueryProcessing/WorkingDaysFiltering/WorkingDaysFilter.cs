/*
 * Drops non-working days from a chart result. It fetches the working days of the chart's calendar
 * for the current period as day:yyyyMMdd keys. Company-level results hold days as rows, so rows
 * with other periods are removed. Other results hold days as ~~day: columns, so those columns go,
 * along with their formatting, description and matching Total, Average and Pareto columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.QueryModels;
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

namespace Dorlavex.Query.QueryProcessing.WorkingDaysFiltering
{
    internal class WorkingDaysFilter : IWorkingDaysFilter
    {
        public void Apply(WorkingDaysFilterCommand command)
        {
            var queryMainData = command.QueryXml;
            var isCompanyLevel = queryMainData.IsCompany();

            var calendar = queryMainData.Chart.Options["Calendar"];
            var currentPeriod = command.GetPeriodStartAndEnd();
            // Dates are rebuilt from year, month and day, so time-of-day parts are dropped.
            var workingDays = command.QueryContext.GetWorkingDaysForCalendar(calendar,
                new DateTime(currentPeriod.Start.Moment.Year, currentPeriod.Start.Moment.Month, currentPeriod.Start.Moment.Day),
                new DateTime(currentPeriod.End.Moment.Year, currentPeriod.End.Moment.Month, currentPeriod.End.Moment.Day));

            var formattedWorkingDays = new HashSet<string>(workingDays.Select(wd => $"day:{wd:yyyyMMdd}"));

            if (isCompanyLevel)
            {
                // Rows are copied with ToList first because a DataRowCollection cannot change
                // while it is being enumerated.
                foreach (var row in command.Main.Rows.Cast<DataRow>().Where(row => !formattedWorkingDays.Contains(GetPeriodValue(row.Field<string>("~~Period~~")))).ToList())
                {
                    command.Main.Rows.Remove(row);
                }
            }
            else
            {
                foreach (var column in command.Main.Columns.Cast<DataColumn>().Where(column => IsDayMeasureColumn(column.ColumnName) && !formattedWorkingDays.Contains(GetPeriodValue(column.ColumnName))).ToList())
                {
                    // Ordinal is read after earlier removals, so it gives the column's current
                    // position. Formatting and ColumnDescriptions must line up with Main's
                    // columns, and they are trimmed before the column itself goes.
                    command.Formatting.RemoveAt(column.Ordinal);
                    command.ColumnDescriptions.RemoveAt(column.Ordinal);

                    command.Main.Columns.Remove(column.ColumnName);
                    command.Total?.Columns.Remove(column.ColumnName);
                    command.Average?.Columns.Remove(column.ColumnName);
                    command.Pareto?.Columns.Remove(column.ColumnName);
                }

                if (!command.Main.Columns.Cast<DataColumn>().Any(column => IsDayMeasureColumn(column.ColumnName)))
                {
                    command.Main.Rows.Clear();
                }
            }
        }

        private static bool IsDayMeasureColumn(string columnName)
        {
            return columnName.StartsWith("~~day:");
        }

        private static string GetPeriodValue(string raw)
        {
            // Takes the first ~~-delimited token, so ~~day:yyyyMMdd~~Sales gives day:yyyyMMdd for
            // comparison with the working-day keys.
            return raw.Split(new []{"~~"}, StringSplitOptions.RemoveEmptyEntries)[0].Trim();
        }
    }
}
