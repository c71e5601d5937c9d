/*
 * Runs the database build's SQL generators and logger with the SQL executor replaced by a list's
 * Add method, so each statement is kept in the order it would run. The tests check statement
 * prefixes and order for period tables, the filter used for recent-day summaries, and the
 * month-to-date cut-off and indexes. They also cover the views generated for whole-summary and
 * company totals, the text of a sub-select and insert, and how the build logger buffers and
 * mirrors entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Helpers.DatabaseBuild.Repositories;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods;
using Dorlavex.Master.Models;
using Shared.Logging.Destination;
using Xunit;
using static Dorlavex.Database.Constants;

namespace Dorlavex.Tests.MasterBuild
{
    /// <summary>
    /// The database build's period tables, build log and data item statements, with no server:
    /// SQL is captured in the order the build would run it.
    /// </summary>
    public class DatabaseBuildSummarisingTests
    {
        /// <summary>
        /// Keeps saved entries in memory in the order they arrive, whether they are saved one at a
        /// time or in bulk.
        /// </summary>
        private class ListDestination : ILogDestination<LogEntry>
        {
            public List<LogEntry> Saved { get; } = new List<LogEntry>();
            public void Save(LogEntry logEntry) => Saved.Add(logEntry);
            public void SaveAll(ICollection<LogEntry> logEntries) => Saved.AddRange(logEntries);
        }

        /// <summary>
        /// The dimensions' wrapped titles are joined into the column list, and executed.Add
        /// receives every statement PeriodTableCreator runs.
        /// </summary>
        private static List<string> CreatePeriodTable(SummaryType type, SummaryPeriodType period, params Dimension[] dimensions)
        {
            var executed = new List<string>();
            new PeriodTableCreator(type, executed.Add, string.Join(", ", dimensions.Select(d => d.WrappedTitle)), "sum([Scalar_1]) as [Scalar_1]", "[Scalar_1]",
                new List<string> { "[Scalar_1]" }, dimensions.ToList(), new DatabaseFeatures(), 100).Create(period);
            return executed;
        }

        [Fact]
        public void Transaction_period_table_is_created_indexed_then_loaded_then_indexed_per_unsuppressed_dimension()
        {
            // Product is suppressed, so only Region (3) and Customer (5) should get an index. The
            // Month period names the table Quanta_Month.
            var executed = CreatePeriodTable(SummaryType.Transaction, new SummaryPeriodType(-2, "Month", 0),
                new Dimension(3, "Region"), new Dimension(4, "Product") { IsSuppressed = true }, new Dimension(5, "Customer"));

            Assert.Collection(executed,
                sql => Assert.StartsWith("create table [dbo].[Quanta_Month]", sql),
                sql => Assert.StartsWith("create clustered index [ci_Quanta_Month]", sql),
                sql => Assert.StartsWith("insert into [dbo].[Quanta_Month] with (tablock)", sql),
                sql => Assert.StartsWith("create index [ai_Quanta_Month_3]", sql),
                sql => Assert.StartsWith("create index [ai_Quanta_Month_5]", sql));
        }

        [Theory]
        [InlineData(SummaryType.Full)]
        [InlineData(SummaryType.Quanta)]
        public void Other_summary_types_only_create_and_load_the_period_table(SummaryType type)
        {
            // For Full and Quanta summaries there is no clustered index and there are no
            // per-dimension indexes, only the create and the insert.
            var executed = CreatePeriodTable(type, new SummaryPeriodType(-3, "Year", 0), new Dimension(3, "Region"));

            Assert.Equal(2, executed.Count);
            Assert.StartsWith("create table", executed[0]);
            Assert.StartsWith("insert into", executed[1]);
        }

        [Theory]
        [InlineData("Day", 7, "where [Period_Day] >= 92 ")]
        [InlineData("Day", 0, null)]
        [InlineData("Month", 7, null)]
        public void Only_a_day_period_with_a_quantity_summarises_just_the_recent_days(string name, int quantity, string expectedFilter)
        {
            // Index 1 is the insert statement, because the create statement always comes first for
            // these summary types.
            var insert = CreatePeriodTable(SummaryType.Full, new SummaryPeriodType(-1, name, quantity), new Dimension(3, "Region"))[1];

            if (expectedFilter == null)
                Assert.DoesNotContain("where", insert);
            else
                Assert.Contains(expectedFilter, insert);
        }

        [Fact]
        public void Build_log_buffers_until_auto_flush_returns_and_mirrors_only_the_listed_types()
        {
            var main = new ListDestination();
            var mirrored = new ListDestination();
            // Only ERROR entries are passed on to mirrors. Registering the logger as its own
            // mirror must not make main receive an entry twice.
            var logger = new Logger(main, new[] { "ERROR" });
            var mirror = new Logger(mirrored);
            logger.RegisterMirror(mirror);
            logger.RegisterMirror(logger);

            // With AutoFlush off, entries stay buffered and nothing reaches main.
            logger.AutoFlush = false;
            logger.Log(new LogEntry("INFO", "first"));
            logger.Log(new LogEntry("ERROR", "second"));
            Assert.Empty(main.Saved);

            // Turning AutoFlush back on makes the next Log write the buffered entries first, so
            // main gets first, second and third in that order.
            logger.AutoFlush = true;
            logger.Log(new LogEntry("BUILD", "third"));

            Assert.Equal(new[] { "first", "second", "third" }, main.Saved.Select(e => e.Title));
            Assert.Equal(new[] { "second" }, mirrored.Saved.Select(e => e.Title));
        }

        [Theory]
        [InlineData(9, 14)]
        [InlineData(12, 15)]
        public void Month_to_date_cuts_off_at_the_previous_day_before_noon(int hour, int expectedCutOffDay)
        {
            // On 15 March 2024, 09:00 is before noon, so the cut-off is the 14th. At 12:00 it
            // stays the 15th.
            var times = new MTDTimes(new DateTimeOffset(2024, 3, 15, hour, 0, 0, TimeSpan.Zero));

            Assert.Equal(expectedCutOffDay, times.CutOffDay);
            // Months count from 1900-01: March 2024 is 1490.
            Assert.Equal("1490,1489,1478", times.IndexesAsCommaSeparatedString);
        }

        [Fact]
        public void Month_to_date_views_leave_out_QuantaB_when_the_views_do()
        {
            var executed = new List<string>();
            // With the false argument, no generated view may mention QuantaB, and the all-summary
            // month-to-date view must still be created.
            new PeriodSummaryAllViewsCreator(SummaryType.Transaction, new MTDTimes(new DateTimeOffset(2024, 3, 15, 13, 0, 0, TimeSpan.Zero)), executed.Add,
                "[Branch_3]", "sum([Scalar_1]) as [Scalar_1]", false, "[Scalar_1]").Create(new SummaryPeriodType(-2, "Month", 0));

            Assert.Contains(executed, sql => sql.StartsWith("create view [Summary_Month_ALL_MTD]"));
            Assert.All(executed, sql => Assert.DoesNotContain("QuantaB", sql));
        }

        [Fact]
        public void Transaction_company_day_view_sums_the_dimension_rows_per_stream_period_and_moment()
        {
            var executed = new List<string>();
            // A Transaction summary over the Year period. Only the company day view is inspected.
            new PeriodSummaryCompanyViewsCreator(SummaryType.Transaction, new MTDTimes(new DateTimeOffset(2024, 3, 15, 13, 0, 0, TimeSpan.Zero)), executed.Add,
                "sum([Scalar_1]) as [Scalar_1]", false, "[Scalar_1]").Create(new SummaryPeriodType(-3, "Year", 0), false);

            var day = executed.Single(sql => sql.StartsWith("create view [Summary_Year_Company_Day]"));
            Assert.Contains("sum([Scalar_1]) as [Scalar_1]", day);
            // The day view adds up dimension rows into one row per stream, period index and
            // moment.
            Assert.EndsWith("group by [StreamsID], [PeriodIndex], [Moment]", day);
        }

        [Fact]
        public void A_data_item_sub_select_is_a_derived_table_the_insert_reads_as_item()
        {
            // The blank " " column entry produces no column in the output. The source table is
            // aliased as [item], and the Maybe filter becomes the WHERE clause.
            var subSelect = new SubSelectStatement(new[] { "[Amount] as [Amount]", " " }, "[sync].[Sales_Orders]", Maybe<string>.From("[Date] between '2001-01-01' and '2090-09-18'"));
            // WITH (TABLOCK) follows the target table name. Maybe.None means the insert adds no
            // WHERE clause of its own.
            var insert = new InsertIntoStatement("#Sales", new[] { "[Amount]" }, new[] { "[item].[Amount]" }, subSelect.SQL, Maybe<string>.None, "WITH (TABLOCK)");

            Assert.Equal("(SELECT [Amount] as [Amount] FROM [sync].[Sales_Orders] AS [item] WHERE [Date] between '2001-01-01' and '2090-09-18')", subSelect.SQL);
            Assert.StartsWith("INSERT INTO #Sales WITH (TABLOCK) ([Amount]) SELECT [item].[Amount] FROM (SELECT", insert.SQL);
            // The derived table is aliased [item] again, which matches the [item].[Amount] select
            // list, and a trailing space follows the alias.
            Assert.EndsWith(") AS [item] ", insert.SQL);
        }
    }
}
