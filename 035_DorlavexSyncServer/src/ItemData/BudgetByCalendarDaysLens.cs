/*
 * Spreads each monthly budget value from a BudgetLens over the days of its month. It does this by
 * joining the budget rows to the [sync].[GregorianCalendar] table on end of month. Each calendar
 * day whose EndOfMonth equals EOMONTH of a row's moment produces one output row. In that row the
 * moment becomes the day's CalendarDate, the value is divided by NumDaysInMonth, and SyncRowNumber
 * is renumbered so each day stays distinct. Rows whose converted value is zero are dropped.
 * Applicability and the moment and value column names come from the wrapped BudgetLens. The
 * intrinsic columns are that lens's columns rewritten by GenerateColumnFromUnderlyingColumn, and
 * GetQueryTarget assembles the SQL from them.
 */
using Dorlavex.FluentSql.Expression;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using CSharpFunctionalExtensions;
using Dorlavex.Constants.ETL.Build;


namespace Dorlavex.Sync.Server.ItemData
{
    internal class BudgetByCalendarDaysLens : SyncItemDataLens, IBudgetLens
    {
        private const string CalendarDateColumnName = "CalendarDate";
        private const string DayOfMonthColumnName = "DayOfMonth"; 
        private const string EndOfMonthColumnName = "EndOfMonth";
        private const string NumDaysInMonthColumnName = "NumDaysInMonth";
        /// <summary>
        /// Fixed alias for the calendar table, shared by the join and every calendar column
        /// fragment.
        /// </summary>
        private static readonly Identifier CALENDAR_TABLE_ALIAS = Identifier.Create("__cal").Value;

        public BudgetByCalendarDaysLens(BudgetLens budgetLens) : base(budgetLens)
        {
            BudgetLens = budgetLens ?? throw new ArgumentNullException(nameof(budgetLens));
            // The camel-cased type name gives the alias "__budgetByCalendarDaysLens".
            PreferredAlias = "__" + JsonNamingPolicy.CamelCase.ConvertName(nameof(BudgetByCalendarDaysLens));
            // SingleOrDefault yields null when no intrinsic column carries the name and throws
            // when several do.
            BudgetLensMomentColumn = budgetLens.IntrinsicColumns.SingleOrDefault(col => col.OutputIdentifierRaw == budgetLens.MomentColumnName);
            BudgetLensValueColumn = budgetLens.IntrinsicColumns.SingleOrDefault(col => col.OutputIdentifierRaw == budgetLens.ValueColumnName);
        }

        public override bool CanApply => BudgetLens.CanApply;
        public override Identifier PreferredAlias { get; }
        /// <summary>
        /// The "_xBSC" suffix keeps this lens's materialisation name apart from the budget lens's
        /// "_xB" one.
        /// </summary>
        public override string MaterialisationIdentifierFragment { get { return SyncItemDataSource.MaterialisationIdentifierFragment + "_xBSC"; } }
        public string MomentColumnName => BudgetLens.MomentColumnName;
        public string ValueColumnName => BudgetLens.ValueColumnName;
        private Column BudgetLensMomentColumn { get; }
        private Column BudgetLensValueColumn { get; }
        private BudgetLens BudgetLens { get; }
        
        protected override IEnumerable<Column> GetIntrinsicColumns()
        {
            return BudgetLens.IntrinsicColumns.Select(col => GenerateColumnFromUnderlyingColumn(col));
        }

        protected override string GetQueryTarget()
        {
            // The select list is the rewritten columns, so the moment, value and row number come
            // from the calendar-based expressions below.
            string select = $@"SELECT {string.Join<Column>(",", GetIntrinsicColumns())}";
            // The join matches every calendar day in the month of a budget row's moment, so a row
            // in a 30-day month matches 30 calendar rows.
            string from = $@"FROM [sync].[GregorianCalendar] AS {CALENDAR_TABLE_ALIAS} " + 
                $@"INNER JOIN {BudgetLens.QueryTarget} AS {BudgetLens.PreferredAlias} " +
                $@"ON EOMONTH({ GetFragment(BudgetLensMomentColumn)}) = { GetCalendarColumnFragment(EndOfMonthColumnName)}";
            // Months whose budget value converts to zero produce no day rows at all.
            string where = $@"WHERE { CommonDataTypeConversions.GetConvertToNumberFragment(GetFragment(BudgetLensValueColumn)) } != 0";
            return $@"({select} {from} {where})";
        }

        private Column GenerateColumnFromUnderlyingColumn(Column underlyingColumn)
        {
            if (underlyingColumn.OutputIdentifierRaw == MomentColumnName)
            {
                // The output keeps the budget lens's moment name but takes its data from the
                // calendar's CalendarDate, so each row carries a single day.
                return new Column(CalendarDateColumnName, MomentColumnName, underlyingColumn.SqlDataType, CALENDAR_TABLE_ALIAS);
            }
            if (underlyingColumn.OutputIdentifierRaw == ValueColumnName)
            {
                // The month's value is split evenly across its days; for example, 3100 in a 31-day
                // month gives 100 per day.
                return new DerivedColumn(ValueColumnName, $@"{CommonDataTypeConversions.GetConvertToNumberFragment(GetFragment(underlyingColumn))} / {GetCalendarColumnFragment(NumDaysInMonthColumnName)}");
            }
            if(underlyingColumn.OutputIdentifierRaw == "SyncRowNumber")
            {
                // Blocks of 31 leave room for any month. Row 3 on day 5 gives (3-1)*31+5=67, and
                // row 3 covers 63 to 93, so its numbers never collide with row 4, which starts at
                // 94.
                return new DerivedColumn("SyncRowNumber", $@"({GetFragment(underlyingColumn)} - 1) * 31 + {GetCalendarColumnFragment(DayOfMonthColumnName)}");
            }
            // Every other column passes through from the budget lens alias with its name and type
            // unchanged.
            return new Column(underlyingColumn.OutputIdentifierRaw, null, underlyingColumn.SqlDataType, BudgetLens.PreferredAlias);
        }

        private string GetFragment(Column underlyingColumn)
        {
            return $@"{BudgetLens.PreferredAlias}.{underlyingColumn.OutputIdentifier}";
        }

        private string GetCalendarColumnFragment(string calendarColumnName)
        {
            return $@"{CALENDAR_TABLE_ALIAS}.{Identifier.Create(calendarColumnName).Value}";
        }
    }
}
