namespace Dorlavex.Sync.Server.ItemData
{
  /// <summary>
  /// An item's data seen as budget rows: one moment column and one value column.
  /// </summary>
  public interface IBudgetLens : ISyncItemDataSource
  {
    bool CanApply { get; }

    string MomentColumnName { get; }

    string ValueColumnName { get; }
  }
}
