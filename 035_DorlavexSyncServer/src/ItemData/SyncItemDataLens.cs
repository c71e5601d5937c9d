using System;
using System.Collections.Generic;
using System.Linq;

using Shared.Extensions;

namespace Dorlavex.Sync.Server.ItemData
{
  /// <summary>
  /// An <see cref="ISyncItemDataSource"/> whose intrinsic columns and query target can be overriden.
  /// Useful for, when querying underlying views/tables as budget, having the intrinsic columns be the
  /// pivoted/unpivoted columns.
  /// </summary>
  public abstract class SyncItemDataLens : SyncItemDataSource
  {
    /// <summary>
    /// When false, the lens passes through the wrapped source's columns and query target unchanged.
    /// </summary>
    public abstract bool CanApply { get; }

    public override IEnumerable<Column> IntrinsicColumns => LazyIntrinsicColumns.Value;

    public override string QueryTarget => LazyQueryTarget.Value;

    /// <summary>
    /// Reports a physical table only when the lens does not apply, since an applied lens queries a
    /// derived target.
    /// </summary>
    public override bool QueryTargetIsAPhysicalTable => !CanApply && SyncItemDataSource.QueryTargetIsAPhysicalTable;

    protected ISyncItemDataSource SyncItemDataSource { get; }

    private Lazy<IEnumerable<Column>> LazyIntrinsicColumns { get; }

    private Lazy<string> LazyQueryTarget { get; }

    protected SyncItemDataLens(ISyncItemDataSource syncItemDataSource)
    {
      SyncItemDataSource = syncItemDataSource ?? throw new ArgumentNullException(nameof(syncItemDataSource));

      // Lazy, so CanApply and the subclass getters run once on first use rather than during base
      // construction.
      LazyIntrinsicColumns = new Lazy<IEnumerable<Column>>(HydrateLazyIntrinsicColumns);

      LazyQueryTarget = new Lazy<string>(HydrateLazyQueryTarget);
    }

    protected abstract IEnumerable<Column> GetIntrinsicColumns();

    protected abstract string GetQueryTarget();

    private IEnumerable<Column> HydrateLazyIntrinsicColumns()
    {
      if (!CanApply)
      {
        return SyncItemDataSource.IntrinsicColumns;
      }

      // Output names become plain untitled column names so later queries can refer to the lens
      // output by name. SyncRowNumber is always typed int so it is never taken for a pivotable
      // date column.
      return GetIntrinsicColumns()
        .Select(column =>
        {
          // v2.0.0.2 ensure the rowNum pivot ID is not mistaken for an actual pivotable date fml :)
          // v2.0.1.2 bug fix but also it should always be an int
          var sqlDataType = column.Name == "SyncRowNumber"
            ? "int"
            : column.SqlDataType;

          return new Column(column.OutputIdentifierRaw, null, sqlDataType);
        })
        .ToList();
    }

    private string HydrateLazyQueryTarget()
    {
      return CanApply ? GetQueryTarget() : SyncItemDataSource.QueryTarget;
    }
  }
}
