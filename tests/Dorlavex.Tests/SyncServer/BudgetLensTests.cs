/*
 * Checks the budget lens created for each split type. The working-days lens asks the calendar for
 * the given calendar ID. It builds a table of days weighted by value, with each day's month total,
 * and spreads each month column over those days. The result exposes Measure and Moment in place of
 * the month columns. Other split types give plain or calendar-day lenses, and a working-days split
 * with no calendar throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Constants;
using Dorlavex.Master.Abstractions;
using Dorlavex.Sync.Server.ItemData;
using Xunit;

namespace Dorlavex.Tests.SyncServer
{
    public class BudgetLensTests
    {
        /// <summary>
        /// The budget table has one account column and two month columns named like "Jan-2024",
        /// which the lens unpivots.
        /// </summary>
        private class BudgetTable : SyncItemDataSource, ISyncItemDbObject
        {
            public override IEnumerable<Column> IntrinsicColumns => new[]
            {
                new Column("SyncRowNumber", null, "int"), new Column("Account", null, "varchar(50)"),
                new Column("Jan-2024", null, "decimal(19,4)"), new Column("Feb-2024", null, "decimal(19,4)"),
            };
            public override string QueryTarget => "[sync].[Budget_Sales]";
            public override string MaterialisationIdentifierFragment => "Budget_Sales";
            public int ItemID => 1;
            public string ObjectName => "Budget_Sales";
            public bool LooksLikeBudgetData => true;
        }

        /// <summary>
        /// The calendar records the ID it was asked for, so the test can check which calendar the
        /// lens used.
        /// </summary>
        private class Calendar : IWorkingDaysAPI
        {
            public int AskedFor { get; private set; }

            public IEnumerable<WorkingDaysByMonth> GetWorkingDaysByMonthForCalendar(int calendarID)
            {
                AskedFor = calendarID;
                return new[]
                {
                    new WorkingDaysByMonth
                    {
                        // January 2024 has three days valued 1, 0.5 and 0.
                        Month = 1, Year = 2024, WorkingDays = new[]
                        {
                            new WorkingDayValue { Day = new DateTime(2024, 1, 2), Value = 1m },
                            new WorkingDayValue { Day = new DateTime(2024, 1, 3), Value = 0.5m },
                            new WorkingDayValue { Day = new DateTime(2024, 1, 6), Value = 0m },
                        }
                    },
                };
            }
        }

        [Fact]
        public void Working_days_split_spreads_each_month_over_its_working_days_by_their_value()
        {
            var calendar = new Calendar();

            // Calendar ID 3 must reach the calendar unchanged.
            var lens = (IBudgetLens)new TransformedSyncItemFactory(calendar).CreateBudgetLens(new BudgetTable(), BudgetSplitType.WorkingDays, 3);
            var query = lens.QueryTarget;

            Assert.Equal(3, calendar.AskedFor);
            // 1.5 is the month total, 1 + 0.5 + 0. Each day row carries its own value and that
            // total.
            Assert.Contains("(cast('2024-01-02' as datetime), 1, 1.5)", query);
            Assert.Contains("(cast('2024-01-03' as datetime), 0.5, 1.5)", query);
            // A day valued 0 gets no row.
            Assert.DoesNotContain("2024-01-06", query);
            Assert.Contains("[sync].[Budget_Sales]", query);
            // The month amount is scaled by day value over month value. With the data above, 2
            // January gets 1/1.5, two thirds, and 3 January gets 0.5/1.5, one third.
            Assert.Contains("* [__wd].[DayValue] / [__wd].[MonthValue]", query);
            // The month columns become one Measure column plus a Moment date, after the non-month
            // columns.
            Assert.Equal(new[] { "SyncRowNumber", "Account", "Measure", "Moment" }, lens.IntrinsicColumns.Select(c => c.Name));
        }

        [Theory]
        [InlineData(BudgetSplitType.None, typeof(BudgetLens))]
        [InlineData(BudgetSplitType.CalendarDays, typeof(BudgetByCalendarDaysLens))]
        public void Other_splits_give_the_plain_or_calendar_day_lens(BudgetSplitType splitType, Type lensType)
        {
            Assert.IsType(lensType, new TransformedSyncItemFactory(new Calendar()).CreateBudgetLens(new BudgetTable(), splitType, null));
        }

        [Fact]
        public void Working_days_split_needs_a_calendar()
        {
            // WorkingDays with a null calendar ID must throw ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new TransformedSyncItemFactory(new Calendar()).CreateBudgetLens(new BudgetTable(), BudgetSplitType.WorkingDays, null));
        }
    }
}
