/*
 * Turns a budget lens's monthly rows into daily rows for one working-day calendar. The calendar's
 * days are fetched from IWorkingDaysAPI and inlined as a VALUES table. That table is inner-joined
 * to the budget lens's query on the month end of each date. Each output column is rebuilt from a
 * budget lens column, and the calendar is fetched again each time GetQueryTarget runs.
 */
using Dorlavex.Constants.ETL.Build;
using Dorlavex.FluentSql.Expression;
using Dorlavex.Master.Abstractions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;


namespace Dorlavex.Sync.Server.ItemData
{
    /// <summary>
    /// Spreads each monthly budget value across the working days of its month in a working-day
    /// calendar, in proportion to each day's working-day value. Days worth 0 get no row.
    /// </summary>
    internal class WorkingDaysBudgetLens : SyncItemDataLens, IBudgetLens
    {
        private const string WorkingDateColumnName = "WorkingDate";
        private const string DayValueColumnName = "DayValue";
        private const string MonthValueColumnName = "MonthValue";
        private static readonly Identifier WORKING_DAYS_TABLE_ALIAS = Identifier.Create("__wd").Value;

        /// <summary>
        /// Both arguments are required. The moment and value columns are found once, by output
        /// name, among the budget lens's columns; SingleOrDefault throws if a name matches more
        /// than one column.
        /// </summary>
        public WorkingDaysBudgetLens(BudgetLens budgetLens, IWorkingDaysAPI workingDaysAPI, int workingDayCalendarID) : base(budgetLens)
        {
            BudgetLens = budgetLens ?? throw new ArgumentNullException(nameof(budgetLens));
            WorkingDaysAPI = workingDaysAPI ?? throw new ArgumentNullException(nameof(workingDaysAPI));
            WorkingDayCalendarID = workingDayCalendarID;
            // Gives "__workingDaysBudgetLens": the class name, camel-cased, after a double
            // underscore.
            PreferredAlias = "__" + JsonNamingPolicy.CamelCase.ConvertName(nameof(WorkingDaysBudgetLens));
            BudgetLensMomentColumn = budgetLens.IntrinsicColumns.SingleOrDefault(col => col.OutputIdentifierRaw == budgetLens.MomentColumnName);
            BudgetLensValueColumn = budgetLens.IntrinsicColumns.SingleOrDefault(col => col.OutputIdentifierRaw == budgetLens.ValueColumnName);
        }

        public override bool CanApply => BudgetLens.CanApply;
        public override Identifier PreferredAlias { get; }
        /// <summary>
        /// Appends the calendar ID, e.g. "_xBSW7" for calendar 7, so lenses over one data source on
        /// different calendars get distinct materialisation names.
        /// </summary>
        public override string MaterialisationIdentifierFragment { get { return SyncItemDataSource.MaterialisationIdentifierFragment + "_xBSW" + WorkingDayCalendarID; } }
        public string MomentColumnName => BudgetLens.MomentColumnName;
        public string ValueColumnName => BudgetLens.ValueColumnName;
        private Column BudgetLensMomentColumn { get; }
        private Column BudgetLensValueColumn { get; }
        private BudgetLens BudgetLens { get; }
        private IWorkingDaysAPI WorkingDaysAPI { get; }
        private int WorkingDayCalendarID { get; }

        protected override IEnumerable<Column> GetIntrinsicColumns()
        {
            return BudgetLens.IntrinsicColumns.Select(col => GenerateColumnFromUnderlyingColumn(col));
        }

        /// <summary>
        /// The whole SELECT is wrapped in parentheses so it can stand as a derived table wherever
        /// QueryTarget is used.
        /// </summary>
        protected override string GetQueryTarget()
        {
            string select = $@"SELECT {string.Join<Column>(",", GetIntrinsicColumns())}";
            // Each working day joins the budget rows of its month.
            string from = $@"FROM {GetWorkingDaysTable()} AS {WORKING_DAYS_TABLE_ALIAS} " +
                $@"INNER JOIN {BudgetLens.QueryTarget} AS {BudgetLens.PreferredAlias} " +
                $@"ON EOMONTH({GetFragment(BudgetLensMomentColumn)}) = EOMONTH({GetWorkingDaysColumnFragment(WorkingDateColumnName)})";
            // Budget rows whose value converts to 0 are dropped, so a zero month produces no daily
            // rows.
            string where = $@"WHERE {CommonDataTypeConversions.GetConvertToNumberFragment(GetFragment(BudgetLensValueColumn))} != 0";
            return $@"({select} {from} {where})";
        }

        /// <summary>
        /// The calendar's working days as a derived table: date, the day's value and its month's
        /// total value. Months whose days are all worth 0 are left out.
        /// </summary>
        private string GetWorkingDaysTable()
        {
            // A null WorkingDays list counts as empty. Zero-valued days are removed before
            // MonthValue is summed, so MonthValue totals only the days that get rows, and a month
            // left with no days joins nothing.
            var rows = WorkingDaysAPI.GetWorkingDaysByMonthForCalendar(WorkingDayCalendarID)
                .SelectMany(month =>
                {
                    var days = (month.WorkingDays ?? Enumerable.Empty<WorkingDayValue>()).Where(day => day.Value != 0).ToList();
                    var monthValue = days.Sum(day => day.Value);
                    // Invariant formatting keeps the literals the same under any culture; a half
                    // day in a 20.5-day month gives the values 0.5 and 20.5.
                    return days.Select(day =>
                        $"(cast('{day.Day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}' as datetime), " +
                        $"{day.Value.ToString(CultureInfo.InvariantCulture)}, {monthValue.ToString(CultureInfo.InvariantCulture)})");
                })
                .ToList();

            var columns = $"{WorkingDateColumnName}, {DayValueColumnName}, {MonthValueColumnName}";
            // A VALUES clause needs at least one row, so an empty calendar yields a typed zero-row
            // SELECT with the same three columns, and the inner join then returns nothing.
            if (!rows.Any())
            {
                return $"(SELECT cast(NULL as datetime) AS {WorkingDateColumnName}, cast(NULL as decimal(19, 6)) AS {DayValueColumnName}, " +
                       $"cast(NULL as decimal(19, 6)) AS {MonthValueColumnName} WHERE 1 = 0)";
            }

            return $"(SELECT * FROM (VALUES {string.Join(",", rows)}) AS days ({columns}))";
        }

        private Column GenerateColumnFromUnderlyingColumn(Column underlyingColumn)
        {
            if (underlyingColumn.OutputIdentifierRaw == MomentColumnName)
            {
                // The moment becomes the working date but keeps the budget column's SQL type.
                return new Column(WorkingDateColumnName, MomentColumnName, underlyingColumn.SqlDataType, WORKING_DAYS_TABLE_ALIAS);
            }
            // Each month's DayValues sum to its MonthValue, so the daily shares of one budget row
            // add back up to that row's value.
            if (underlyingColumn.OutputIdentifierRaw == ValueColumnName)
            {
                // The day's share of the month: 300 in a month of 20 full working days gives 15
                // per day, and 7.5 for a half day.
                return new DerivedColumn(ValueColumnName,
                    $@"{CommonDataTypeConversions.GetConvertToNumberFragment(GetFragment(underlyingColumn))} * {GetWorkingDaysColumnFragment(DayValueColumnName)} / {GetWorkingDaysColumnFragment(MonthValueColumnName)}");
            }
            // E.g. budget row 3 on day 5 becomes (3 - 1) * 31 + 5 = 67; row 1 stays within 1 to 31
            // and row 2 starts at 32.
            if (underlyingColumn.OutputIdentifierRaw == "SyncRowNumber")
            {
                // 31 is the longest month, so row numbers stay unique.
                return new DerivedColumn("SyncRowNumber", $@"({GetFragment(underlyingColumn)} - 1) * 31 + DAY({GetWorkingDaysColumnFragment(WorkingDateColumnName)})");
            }
            // Any other column keeps its name and type and is read through the budget lens alias.
            return new Column(underlyingColumn.OutputIdentifierRaw, null, underlyingColumn.SqlDataType, BudgetLens.PreferredAlias);
        }

        private string GetFragment(Column underlyingColumn)
        {
            return $@"{BudgetLens.PreferredAlias}.{underlyingColumn.OutputIdentifier}";
        }

        private string GetWorkingDaysColumnFragment(string columnName)
        {
            return $@"{WORKING_DAYS_TABLE_ALIAS}.{Identifier.Create(columnName).Value}";
        }
    }
}
