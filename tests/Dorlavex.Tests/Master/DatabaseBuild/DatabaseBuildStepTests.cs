/*
 * Builds internal steps of the database build by type name through reflection and runs them
 * against a recording connection, whose Answer picks a result for each called method. Each test
 * then checks the recorded calls and the logged entries. Stream suppression is run through a
 * normal case, an all-suppressed case and a failed update. The statistics updater is run through a
 * table of stored and QuantaB date ranges and through a stream with no row. The cash-flow handler
 * is run on a project with only a balance-sheet stream.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Tests.Database;
using Shared.Sql.Connection;
using Xunit;

namespace Dorlavex.Tests.Master.DatabaseBuild
{
    /// <summary>
    /// Database build steps run against a recording connection (no server): the order of their SQL,
    /// the state they write, and what they do when a statement fails.
    /// </summary>
    public class DatabaseBuildStepTests
    {
        /// <summary>
        /// Keeps every entry in arrival order and ignores doMirror.
        /// </summary>
        private class RecordingLogger : IBuildLogger
        {
            public List<LogEntry> Entries { get; } = new List<LogEntry>();
            public void Log(LogEntry logEntry, bool doMirror = true) => Entries.Add(logEntry);
        }

        // The steps are internal to Dorlavex.Master: built and run through reflection.
        private static object Create(string typeName, params object[] args) =>
            Activator.CreateInstance(typeof(LogEntry).Assembly.GetType(typeName, true), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);

        /// <summary>
        /// Reflection wraps anything the method throws in TargetInvocationException. Rethrowing the
        /// inner exception lets Assert.Throws&lt;Exception&gt; see the step's own exception and
        /// message.
        /// </summary>
        private static void Run(object target, string method, params object[] args)
        {
            try { target.GetType().GetMethod(method).Invoke(target, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        /// <summary>
        /// A one-column Name table; called with no names it holds no rows.
        /// </summary>
        private static DataTable Names(params string[] names)
        {
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            foreach (var name in names) table.Rows.Add(name);
            return table;
        }

        private static DataTable Dates(DateTime? min, DateTime? max)
        {
            var table = new DataTable();
            table.Columns.Add("MinDate", typeof(DateTime));
            table.Columns.Add("MaxDate", typeof(DateTime));
            // A missing date goes in as DBNull, the value a SQL NULL reads as.
            table.Rows.Add(min ?? (object)DBNull.Value, max ?? (object)DBNull.Value);
            return table;
        }

        [Fact]
        public void Stream_suppression_flags_streams_first_then_logs_each_suppressed_stream()
        {
            // A nonzero Integer answer, 2 here, leads the step on to list names, and the two names
            // listed become the two log lines.
            var sql = new FakeSqlConnection { Answer = (m, a) => m == "Integer" ? 2 : m == "DataTable" ? Names("Sales", "Returns") : (object)1 };
            var logger = new RecordingLogger();

            Run(Create("Dorlavex.Master.Helpers.DatabaseBuild.Steps.StreamSuppressionStep", sql.Connection, logger), "Execute");

            // The update has to come before both reads.
            Assert.Equal(new[] { "ExecuteSqlCommand", "Integer", "DataTable" }, sql.Calls.Select(c => c.Method));
            // ISNULL counts a stream with no TransactionCount as 0, so it is flagged along with
            // streams holding one transaction.
            Assert.Contains("SET [IsSuppressed] = 1 WHERE ISNULL(TransactionCount, 0) <= 1", sql.Calls[0].Sql);
            Assert.Equal(new[] { "'Sales' has been suppressed.", "'Returns' has been suppressed." }, logger.Entries.Select(e => e.Detail));
            Assert.All(logger.Entries, e => Assert.Equal("INFO", e.LogType));
        }

        [Fact]
        public void Stream_suppression_warns_once_when_every_stream_is_suppressed()
        {
            // An Integer answer of 0 takes the all-suppressed path: one warning and no name
            // listing.
            var sql = new FakeSqlConnection { Answer = (m, a) => m == "Integer" ? 0 : (object)1 };
            var logger = new RecordingLogger();

            Run(Create("Dorlavex.Master.Helpers.DatabaseBuild.Steps.StreamSuppressionStep", sql.Connection, logger), "Execute");

            var entry = Assert.Single(logger.Entries);
            Assert.Equal(("WARNING", "All streams have been suppressed"), (entry.LogType, entry.Detail));
            Assert.DoesNotContain(sql.Calls, c => c.Method == "DataTable");
        }

        [Fact]
        public void Stream_suppression_logs_a_failed_update_and_goes_on()
        {
            var failure = new InvalidOperationException("deadlock");
            // The update throws. Integer 1 with an empty name table adds no INFO lines, so the
            // only entry left is the failure's warning.
            var sql = new FakeSqlConnection { Answer = (m, a) => m == "ExecuteSqlCommand" ? throw failure : m == "Integer" ? 1 : (object)Names() };
            var logger = new RecordingLogger();

            Run(Create("Dorlavex.Master.Helpers.DatabaseBuild.Steps.StreamSuppressionStep", sql.Connection, logger), "Execute");

            var entry = Assert.Single(logger.Entries);
            Assert.Equal("WARNING", entry.LogType);
            // Assert.Same requires the exact thrown instance on the entry, not a copy or a
            // wrapper.
            Assert.Same(failure, entry.Exception);
            // The names are still read after the failed update, so the step carries on.
            Assert.Contains(sql.Calls, c => c.Method == "DataTable");
        }

        public static IEnumerable<object[]> RangeCases()
        {
            DateTime d(int day) => new DateTime(2024, 1, day);
            // stored range, QuantaB range, expected written range (null: no write)
            yield return new object[] { d(1), d(31), d(5), d(20), null, null, false };
            // QuantaB 1–31 covers stored 5–20 on both sides, so 1–31 is written.
            yield return new object[] { d(5), d(20), d(1), d(31), d(1), d(31), true };
            // QuantaB 1–10 widens only the start, giving 1–20.
            yield return new object[] { d(5), d(20), d(1), d(10), d(1), d(20), true };
            // With nothing stored, QuantaB 2–3 is written as it stands.
            yield return new object[] { null, null, d(2), d(3), d(2), d(3), true };
            // An empty QuantaB range leaves stored 2–3 untouched.
            yield return new object[] { d(2), d(3), null, null, null, null, false };
        }

        [Theory]
        [MemberData(nameof(RangeCases))]
        public void Stream_statistics_only_widen_the_stored_date_range(DateTime? storedMin, DateTime? storedMax, DateTime? quantaMin, DateTime? quantaMax,
            DateTime? writtenMin, DateTime? writtenMax, bool written)
        {
            // A query whose text contains "[QuantaB]" gets the QuantaB range, any other DataTable
            // query gets the stored range, and all other calls get 1.
            var sql = new FakeSqlConnection
            {
                Answer = (m, a) => m == "DataTable" ? ((string)a[0]).Contains("[QuantaB]") ? Dates(quantaMin, quantaMax) : Dates(storedMin, storedMax) : (object)1
            };

            Run(Create("Dorlavex.Master.Helpers.DatabaseBuild.StreamStatisticsUpdater", (IWrappedDBConnection)sql.Connection, TimeSpan.FromSeconds(30)), "Update", 7);

            var update = sql.Calls.Where(c => c.Method == "ExecuteSqlCommand").ToList();
            // An update was written exactly when one ExecuteSqlCommand was recorded.
            Assert.Equal(written, update.Count == 1);
            if (written)
            {
                // Parameters are looked up by name; a null expected date must arrive as DBNull.
                Assert.Equal(writtenMin ?? (object)DBNull.Value, update[0].Parameters["minDate"]);
                Assert.Equal(writtenMax ?? (object)DBNull.Value, update[0].Parameters["maxDate"]);
                Assert.Equal(7, update[0].Parameters["streamID"]);
            }
        }

        [Fact]
        public void Cash_flow_stream_takes_the_balance_sheet_items_when_there_is_no_profit_and_loss_stream()
        {
            var project = new Dorlavex.Master.Models.Project.Project();
            var item = new Dorlavex.Master.Models.Project.DataItems();
            // The project's only stream is the balance sheet, holding one item; there is no profit
            // and loss stream.
            project.Streams.AddAndGetNewStream("Balance Sheet", true).DataItems.Add(item);
            var command = Create("Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements.AddCashFlowStreamCommand");
            // Both properties are non-public, so they are set through reflection; the licence is
            // on.
            command.GetType().GetProperty("Project", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(command, project);
            command.GetType().GetProperty("FinancialStatementsLicence", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(command, true);

            Run(Create("Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements.AddCashFlowStream"), "Handle", command);

            // A Cash Flow stream must now exist and hold exactly the balance-sheet item.
            Assert.Equal(new[] { item }, project.Streams.Single(s => s.Title == "Cash Flow").DataItems);
        }

        [Fact]
        public void Stream_statistics_fail_for_a_stream_missing_from_the_database()
        {
            // A result with the date columns but no rows stands for a stream the query did not
            // find; every other call answers null.
            var sql = new FakeSqlConnection { Answer = (m, a) => m == "DataTable" ? new DataTable { Columns = { "MinDate", "MaxDate" } } : null };

            var error = Assert.Throws<Exception>(() =>
                Run(Create("Dorlavex.Master.Helpers.DatabaseBuild.StreamStatisticsUpdater", (IWrappedDBConnection)sql.Connection, TimeSpan.FromSeconds(30)), "Update", 7));
            // Assert.Throws matches the exact type, so the updater must throw a plain Exception
            // with this message.
            Assert.Equal("Stream is not present in the database.", error.Message);
            // No write follows the failure.
            Assert.DoesNotContain(sql.Calls, c => c.Method == "ExecuteSqlCommand");
        }
    }
}
