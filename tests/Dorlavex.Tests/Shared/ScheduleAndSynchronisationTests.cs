/*
 * Tests loop detection across chained schedule triggers, and how a Synchronisation reacts to the
 * app-lock return code. FakeLock replaces the SQL lock call with one that only writes a chosen
 * return code, and it records Dispose. This drives both the granted path and the refused path of
 * Begin without a database.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Shared.Models;
using Shared.Transactions;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class ScheduleAndSynchronisationTests
    {
        [Theory]
        [InlineData(2, true)]   // 1 -> 2 -> 3 -> 1
        [InlineData(3, true)]   // 1 -> 3 -> 1
        [InlineData(4, false)]  // 1 -> 4
        [InlineData(null, false)]
        public void Trigger_chains_that_come_back_are_loops(int? trigger, bool expected)
        {
            // Each entry pairs a schedule ID with its stored schedule. A null schedule, as for 4,
            // has no trigger, so a chain that reaches it ends without looping. A null trigger on
            // the new schedule starts no chain at all.
            var others = new List<(int ID, Schedule Schedule)>
            {
                (1, new Schedule { Trigger = 99 }),   // the stored version is replaced by the new one
                (2, new Schedule { Trigger = 3 }),
                (3, new Schedule { Trigger = 1 }),
                (4, null),
            };

            // The first argument is the ID the new schedule is saved under, so a chain that
            // reaches 1 counts as coming back to it.
            Assert.Equal(expected, new Schedule { Trigger = trigger }.DoesTriggerInfiniteLoop(1, others));
        }

        private class FakeLock : Synchronisation
        {
            private readonly int code;
            public FakeLock(int code) : base("source_1") { this.code = code; }
            public bool Disposed { get; private set; }
            public override void Complete() { }
            public override void Dispose() => Disposed = true;
            protected override void BeginTransaction() { }
            /// <summary>
            /// returnCode is written the way an output parameter would be filled, so Begin reads
            /// whatever code was given to the constructor.
            /// </summary>
            protected override void InvokeGetAppLock(SqlParameter resourceName, SqlParameter returnCode, SqlParameter timeout) => returnCode.Value = code;
        }

        /// <summary>
        /// Codes 0 and 1 count as granted, so Begin returns without disposing.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void Granted_lock_begins(int code)
        {
            var sync = new FakeLock(code);
            sync.Begin();
            Assert.False(sync.Disposed);
        }

        /// <summary>
        /// Negative codes are refused. Begin must dispose, which rolls back, and then throw an
        /// exception that carries the same code.
        /// </summary>
        [Theory]
        [InlineData(-1)]
        [InlineData(-3)]
        public void Refused_lock_rolls_back_and_throws_the_return_code(int code)
        {
            var sync = new FakeLock(code);
            var ex = Assert.Throws<SynchronisationException>(() => sync.Begin());
            Assert.Equal(code, ex.ReturnCode);
            Assert.True(sync.Disposed);
        }
    }
}
