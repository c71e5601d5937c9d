/*
 * Extends IItemContext with the real-time ingestor, the item repository, a split-view check, and
 * custom-action hooks for a sync that ends or fails.
 */
using Dorlavex.Master.RealTime;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.Item;

namespace Dorlavex.Master.Contexts.Item;

internal interface IInternalItemContext : IItemContext
{
	IRealTimeDataIngestor RealTimeDataIngestor { get; }
	IItemRepository ItemRepository { get; }
	bool IsSyncSplitView(EFItem entity);
	/// <summary>
	/// warningCount is nullable, so a finished sync can report no count.
	/// </summary>
	void Sync_End_CustomActions(int itemID, int? warningCount);
	void Sync_Fail_CustomActions(int itemID, string message);
}
