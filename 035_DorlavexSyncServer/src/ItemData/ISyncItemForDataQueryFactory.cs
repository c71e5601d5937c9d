/*
 * Builds a SyncItemForDataQuery for an item, optionally read as budget data with a split.
 */
using Dorlavex.Constants;

namespace Dorlavex.Sync.Server.ItemData
{
  public interface ISyncItemForDataQueryFactory
  {
    SyncItemForDataQuery Create(int itemID, bool queryAsBudget, BudgetSplitType budgetSplitType, int? workingDayCalendarID);
  }
}
