/*
 * Exposes an item's sync-schema view as a data source with the columns read from the database,
 * differing from the table form only in not being a physical table.
 */
using System.Collections.Generic;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.Sync.Server.ItemData
{
  public class SyncItemView : SyncItemDataSource, ISyncItemDbObject
  {
    public SyncItemView(int itemID, string objectName, IEnumerable<Column> nativeColumns)
    {
      ItemID = itemID;
      ObjectName = objectName;
      IntrinsicColumns = nativeColumns;
    }

    public int ItemID { get; }

    public override IEnumerable<Column> IntrinsicColumns { get; }

    /// <summary>
    /// A lens over this view therefore never reports a physical table either, since that requires
    /// the underlying source to be one.
    /// </summary>
    public override bool QueryTargetIsAPhysicalTable => false;

    /// <summary>
    /// e.g. [sync].[vwDataSourceName]
    /// </summary>
    public override string QueryTarget => $"{Dorlavex.Constants.Sync.Constants.DEFAULT_SYNC_SCHEMA_ESCAPED}.{Identifier.Create(ObjectName).Value}";

    public string ObjectName { get; }

    public override string MaterialisationIdentifierFragment => $"{ObjectName}_Item_{ItemID}";

    public bool LooksLikeBudgetData => new BudgetLens(this).CanApply;
  }
}
