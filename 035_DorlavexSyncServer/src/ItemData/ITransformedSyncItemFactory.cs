/*
 * Builds a budget lens over an item's table or view for a split type and optional calendar.
 */
using Dorlavex.Constants;

namespace Dorlavex.Sync.Server.ItemData
{
  public interface ITransformedSyncItemFactory
  {
    SyncItemDataLens CreateBudgetLens(ISyncItemDbObject syncItemDbObject, BudgetSplitType budgetSplitType, int? workingDayCalendarID);
  }
}
