/*
 * Exposes an item's sync-schema table as a data source with the columns read from the database.
 */
using System.Collections.Generic;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.Sync.Server.ItemData
{
  public class SyncItemTable : SyncItemDataSource, ISyncItemDbObject
  {
    public SyncItemTable(int itemID, string objectName, IEnumerable<Column> nativeColumns)
    {
      ItemID = itemID;
      ObjectName = objectName;
      IntrinsicColumns = nativeColumns;
    }

    public int ItemID { get; }

    public override IEnumerable<Column> IntrinsicColumns { get; } = new List<Column>();

    public override string QueryTarget => $"{Dorlavex.Constants.Sync.Constants.DEFAULT_SYNC_SCHEMA_ESCAPED}.{Identifier.Create(ObjectName).Value}";

    public string ObjectName { get; }

    /// <summary>
    /// For example, object Test on item 1 gives Test_Item_1.
    /// </summary>
    public override string MaterialisationIdentifierFragment => $"{ObjectName}_Item_{ItemID}";

    /// <summary>
    /// Builds a new BudgetLens on each read and reports whether it can apply to these columns.
    /// </summary>
    public bool LooksLikeBudgetData => new BudgetLens(this).CanApply;
  }
}
