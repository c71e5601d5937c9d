/*
 * Leaf SQL elements for table hints; each renders one fixed keyword and has no children. Some
 * classes also implement IIsolationLevelHint or IGranularityHint, and a parameter typed with one
 * of those interfaces accepts only the classes that declare it. NoLockHint declares both, while
 * hints such as ReadUncommittedHint or XLockHint declare neither.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Query
{
    /// <summary>
    /// Subclasses supply only SQL; Children is empty for every hint.
    /// </summary>
    public abstract class TableHint : ISQLElement
    {
        public abstract string SQL { get; }

        public IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
    }
    
    public class NoExpandHint : TableHint
    {
        public override string SQL => "NOEXPAND";
    }

    public class ForceSeekHint : TableHint
    {
        public override string SQL => "FORCESEEK";
    }

    public class ForceScanHint : TableHint
    {
        public override string SQL => "FORCESCAN";
    }

    /// <summary>
    /// Tagged only as an isolation-level hint.
    /// </summary>
    public class HoldLockHint : TableHint, IIsolationLevelHint
    {
        public override string SQL => "HOLDLOCK";
    }

    /// <summary>
    /// NoLockHint is the only class here that implements both marker interfaces.
    /// </summary>
    public class NoLockHint : TableHint, IGranularityHint, IIsolationLevelHint
    {
        public override string SQL => "NOLOCK";
    }

    public class NoWaitHint : TableHint
    {
        public override string SQL => "NOWAIT";
    }

    public class PagLockHint : TableHint, IGranularityHint
    {
        public override string SQL => "PAGLOCK";
    }

    public class ReadCommittedHint : TableHint, IIsolationLevelHint
    {
        public override string SQL => "READCOMMITTED";
    }

    /// <summary>
    /// Tagged as a granularity hint, not as an isolation-level hint, unlike ReadCommittedHint.
    /// </summary>
    public class ReadCommittedLockHint : TableHint, IGranularityHint
    {
        public override string SQL => "READCOMMITTEDLOCK";
    }

    public class ReadPastHint : TableHint
    {
        public override string SQL => "READPAST";
    }

    /// <summary>
    /// Implements neither marker interface, so only TableHint-typed parameters accept it.
    /// </summary>
    public class ReadUncommittedHint : TableHint
    {
        public override string SQL => "READUNCOMMITTED";
    }

    public class RepeatableReadHint : TableHint, IIsolationLevelHint
    {
        public override string SQL => "REPEATABLEREAD";
    }

    public class RowLockHint : TableHint, IGranularityHint
    {
        public override string SQL => "ROWLOCK";
    }

    public class SerializableHint : TableHint, IIsolationLevelHint
    {
        public override string SQL => "SERIALIZABLE";
    }

    public class SnapshotHint : TableHint
    {
        public override string SQL => "SNAPSHOT";
    }

    /// <summary>
    /// TabLockHint and TabLockXHint are both tagged as granularity hints.
    /// </summary>
    public class TabLockHint : TableHint, IGranularityHint
    {
        public override string SQL => "TABLOCK";
    }

    public class TabLockXHint : TableHint, IGranularityHint
    {
        public override string SQL => "TABLOCKX";
    }

    public class UpdLockHint : TableHint
    {
        public override string SQL => "UPDLOCK";
    }

    public class XLockHint : TableHint
    {
        public override string SQL => "XLOCK";
    }
}
