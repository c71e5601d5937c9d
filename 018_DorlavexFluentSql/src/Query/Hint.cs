/*
 * Exposes the table hints by name for use in queries. Each getter builds a new TableHint subclass
 * instance on every read, so no hint object is shared between queries. What each hint renders is
 * decided by its own class.
 */
using System;

namespace Dorlavex.FluentSql.Query
{
    public static class Hint
    {
//        https://docs.microsoft.com/en-us/sql/t-sql/queries/hints-transact-sql-table?view=sql-server-ver15

        public static TableHint NoExpand => new NoExpandHint();
        public static TableHint ForceSeek => new ForceSeekHint();
        public static TableHint ForceScan => new ForceScanHint();
        public static TableHint HoldLock => new HoldLockHint();
        /// <summary>
        /// In T-SQL, NOLOCK is equivalent to READUNCOMMITTED; both spellings are offered here.
        /// </summary>
        public static TableHint NoLock => new NoLockHint();
        public static TableHint NoWait => new NoWaitHint();
        public static TableHint PagLock => new PagLockHint();
        public static TableHint ReadCommitted => new ReadCommittedHint();
        public static TableHint ReadCommittedLock => new ReadCommittedLockHint();
        public static TableHint ReadPast => new ReadPastHint();
        public static TableHint ReadUncommitted => new ReadUncommittedHint();
        public static TableHint RepeatableRead => new RepeatableReadHint();
        public static TableHint RowLock => new RowLockHint();
        public static TableHint Serializable => new SerializableHint();
        public static TableHint Snapshot => new SnapshotHint();
        public static TableHint TabLock => new TabLockHint();
        public static TableHint TabLockX => new TabLockXHint();
        public static TableHint UpdLock => new UpdLockHint();
        public static TableHint XLock => new XLockHint();
    }
}
