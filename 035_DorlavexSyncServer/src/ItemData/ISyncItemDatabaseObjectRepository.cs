using CSharpFunctionalExtensions;

namespace Dorlavex.Sync.Server.ItemData
{
  /// <summary>
  /// Finds a sync item's table or view, and creates, drops or recreates the view under a view item.
  /// </summary>
  public interface ISyncItemDatabaseObjectRepository
  {
    Maybe<ISyncItemDbObject> GetForItem(int itemID);

    void CreateUnderlyingView(int itemID);

    void DropUnderlyingView(int itemID);

    void RecreateUnderlyingView(int itemID);
  }
}
