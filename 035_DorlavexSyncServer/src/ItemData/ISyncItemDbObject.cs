namespace Dorlavex.Sync.Server.ItemData
{
  /// <summary>
  /// A sync item's own table or view in the sync schema.
  /// </summary>
  public interface ISyncItemDbObject : ISyncItemDataSource
  {
    int ItemID { get; }

    string ObjectName { get; }

    bool LooksLikeBudgetData { get; }
  }
}
