using System.Collections.Generic;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Query;
using Shared;

namespace Dorlavex.Sync.Server.ItemData
{
  public abstract class SyncItemDataSource : ISyncItemDataSource
  {
    public virtual Identifier PreferredAlias { get; } = "item";

    public abstract IEnumerable<Column> IntrinsicColumns { get; }

    /// <summary>
    /// The expression to use to select the data source, e.g. '[dbo].[Source_Item_1]' or
    /// '(select * from [dbo].[view])'.
    /// </summary>
    public abstract string QueryTarget { get; }

    /// <summary>
    /// The object to materialise the underlying data source as, i.e. Test.csv -> Test_Item_1,
    /// SplitView -> SplitView_Item_2. Differs from the value of <see cref="QueryTarget"/>, as it
    /// is, for example, a select statement enclosed in parentheses.
    /// </summary>
    public abstract string MaterialisationIdentifierFragment { get; }

    public virtual bool QueryTargetIsAPhysicalTable => true;

    /// <summary>
    /// Equality and the hash rest on QueryTarget alone, so two sources over the same target are
    /// equal whatever their columns. GetHashCode requires QueryTarget to be non-null.
    /// </summary>
    public override bool Equals(object obj)
    {
      return obj is ISyncItemDataSource source && Equals(source);
    }

    public bool Equals(ISyncItemDataSource obj)
    {
      return obj != null && obj.QueryTarget == QueryTarget;
    }

    public override int GetHashCode()
    {
      return QueryTarget.GetHashCode();
    }

    public override string ToString()
    {
      return QueryTarget;
    }
  }
}
