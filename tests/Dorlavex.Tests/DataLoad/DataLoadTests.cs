/*
 * Tests the Sync data-load pieces: column contract validation, the DataSink's running of steps,
 * the snapshot moment around a day end, and item table creation against a FakeSqlConnection. The
 * step tests use RecordingStep doubles that add their names to a shared list and raise a TripAfter
 * evaluator's count. The evaluator, passed to TransferFromStaged, then trips after a chosen number
 * of steps. NewSession gives each DataSink a one-column session with a fixed clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Constants.ETL;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.DataLoad.Item;
using Dorlavex.Sync.DataLoad.SessionColumns;
using Dorlavex.Sync.DataLoad.Tables;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Item;
using Dorlavex.Tests.Database;
using Shared.Time;
using Xunit;

namespace Dorlavex.Tests.DataLoad
{
    public class DataLoadTests
    {
        [Fact]
        public void Column_contract_keeps_valid_columns_and_reports_each_invalid_one_with_its_reason_and_action()
        {
            // After the valid Id come one column per invalid case. "id " is expected to clash with
            // Id. "X:geometry" is an unsupported type, "Q9" is not a data type, and plain "X" is
            // excluded.
            var raw = new List<IColumnContract>
            {
                new ColumnContract("Id", "N"),
                new ColumnContract("id ", "T50"),
                new ColumnContract("Shape", "X:geometry"),
                new ColumnContract("Bad", "Q9"),
                new ColumnContract("Skip", "X"),
            };

            // The decorator adds an action to each invalid column the validation reports; ToList
            // keeps raw's order, so columns[i] is raw[i].
            var columns = new InvalidColumnActionDecoratorForServerSideDbObject(new ValidatedSessionColumns(raw)).ToList();

            Assert.True(columns[0].InvalidColumnInfo.HasNoValue);
            // Skip(1) drops the valid column, so invalid[i] is raw[i + 1]: invalid[1] is Shape and
            // invalid[2] is Bad.
            var invalid = columns.Skip(1).Select(c => c.InvalidColumnInfo.GetValueOrThrow()).ToList();
            Assert.Equal(new[] { InvalidColumnReason.DuplicateColumnNames, InvalidColumnReason.UnsupportedX, InvalidColumnReason.InvalidDataType, InvalidColumnReason.Excluded },
                invalid.Select(i => i.Reason).ToArray());
            // Paired with the reasons above: a duplicate is omitted, an unsupported or excluded
            // column is retained, and an invalid type has no action.
            Assert.Equal(new[] { InvalidColumnAction.Omit, InvalidColumnAction.Retain, InvalidColumnAction.None, InvalidColumnAction.Retain },
                invalid.Select(i => i.InvalidColumnAction).ToArray());
            Assert.Equal("geometry", invalid[1].UnsupportedDbDataType);
            // An unusable type is loaded as "X" (CHAR(1)) while the report keeps what was received.
            Assert.Equal("X", columns[3].ColumnContract.Type);
            Assert.Equal("Q9", invalid[2].OriginalType);
        }

        [Fact]
        public void Load_runs_its_steps_in_order_and_stops_before_the_next_step_once_cancelled()
        {
            // steps is a deferred Select, so each DataSink that enumerates it gets new
            // RecordingStep objects, all sharing ran and evaluator.
            var ran = new List<string>();
            var evaluator = new TripAfter(2);
            var steps = new[] { "CreateTemp", "Stage", "Merge", "DropTemp" }.Select(n => new RecordingStep(n, ran, evaluator));

            // ShortCircuitEvaluator.None never trips, so all four steps run; they still raise
            // evaluator.Count to 4, hence the reset before the second run.
            new DataSink(NewSession(), steps).TransferFromStaged(ShortCircuitEvaluator.None);
            Assert.Equal(new[] { "CreateTemp", "Stage", "Merge", "DropTemp" }, ran);

            ran.Clear();
            evaluator.Count = 0;
            // Trace: CreateTemp makes Count 1, Stage makes it 2, and HasTripped (2 >= 2) is then
            // true, so Merge and DropTemp never run.
            new DataSink(NewSession(), steps).TransferFromStaged(evaluator);
            Assert.Equal(new[] { "CreateTemp", "Stage" }, ran);
        }

        [Fact]
        public void A_failing_step_is_reported_as_a_data_load_failure()
        {
            var steps = new IStep[] { new ThrowingStep() };

            // ThrowsAny accepts any exception; IsType then demands exactly DataLoadException, with
            // the step's own exception kept inside it.
            var exception = Assert.ThrowsAny<Exception>(() => new DataSink(NewSession(), steps).TransferFromStaged(ShortCircuitEvaluator.None));

            Assert.IsType<DataLoadException>(exception);
            Assert.IsType<InvalidOperationException>(exception.InnerException);
        }

        /// <summary>
        /// All cases use UTC. With no day end the moment is unchanged; a 06:00 day end moves 03:00
        /// back to 23:59:59 of the previous day; 07:00 is past the day end and stays.
        /// </summary>
        [Theory]
        [InlineData("2024-03-10 03:00", null, "2024-03-10 03:00")]
        [InlineData("2024-03-10 03:00", "06:00", "2024-03-09 23:59:59")]
        [InlineData("2024-03-10 07:00", "06:00", "2024-03-10 07:00")]
        public void Snapshot_moment_before_the_day_end_counts_towards_the_previous_day(string utc, string dayEnd, string expected)
        {
            var moment = SnapshotMomentCalculator.CalculateMomentWithTimeZone(
                DateTime.Parse(utc), dayEnd == null ? (TimeSpan?)null : TimeSpan.Parse(dayEnd), TimeZoneInfo.Utc);

            Assert.Equal(DateTime.Parse(expected), moment);
        }

        [Fact]
        public void A_full_load_item_table_is_created_without_an_index_over_no_columns()
        {
            // The table never exists, so the step must create it; ExecuteSqlCommand answers 0 and
            // any other call null.
            var database = new FakeSqlConnection { Answer = (method, args) => method == "DoesTableExist" ? (object)false : method == "ExecuteSqlCommand" ? (object)0 : null };
            var item = new EFItem { ID = 7, Name = "Orders", Source = new EFSource { Name = "Erp" } };
            var table = new PersistedTable(item, false, DataCompressionType.None, new List<IColumnContract> { new ColumnContract("Id", "N") });

            new CreateItemTableStep(database.Connection, table).Execute();

            // An index statement would go through ExecuteSqlCommand, so any such call fails the
            // test.
            Assert.Contains(database.Calls, call => call.Method == "CreateTable");
            Assert.DoesNotContain(database.Calls, call => call.Method == "ExecuteSqlCommand");
        }

        private static DataLoadSession NewSession()
        {
            var item = new EFItem { ID = 7, Name = "Orders", Source = new EFSource { Name = "Erp" } };
            return new DataLoadSession(item, new ExplicitSessionColumnsProvider(new List<IColumnContract> { new ColumnContract("Id", "N") }),
                false, DataCompressionType.None, new FixedClock());
        }

        /// <summary>
        /// Step double that records its Identifier and raises the shared count, the only thing
        /// TripAfter looks at.
        /// </summary>
        private class RecordingStep : Step
        {
            private readonly List<string> _ran;
            private readonly TripAfter _evaluator;

            public RecordingStep(string name, List<string> ran, TripAfter evaluator)
            {
                Identifier = name;
                _ran = ran;
                _evaluator = evaluator;
            }

            public override string Identifier { get; }

            protected override void StepImplementation()
            {
                _ran.Add(Identifier);
                _evaluator.Count++;
            }
        }

        private class ThrowingStep : Step
        {
            public override string Identifier => "Throws";

            protected override void StepImplementation() => throw new InvalidOperationException("boom");
        }

        /// <summary>
        /// Ignores the session log ID and trips once Count reaches the given number of steps.
        /// </summary>
        private class TripAfter : ShortCircuitEvaluator
        {
            private readonly int _steps;

            public TripAfter(int steps) => _steps = steps;

            public int Count { get; set; }

            public override bool HasTripped(Maybe<int> maybeSessionLogID) => Count >= _steps;
        }

        /// <summary>
        /// Both times are the same fixed instant, so nothing in the session depends on when the
        /// test runs.
        /// </summary>
        private class FixedClock : IClock
        {
            public DateTimeOffset UtcNow => new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero);

            public DateTimeOffset LocalNow => UtcNow;
        }
    }
}
