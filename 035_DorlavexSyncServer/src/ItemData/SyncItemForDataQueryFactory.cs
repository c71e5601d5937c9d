/*
 * Builds the query wrapper for an item: its table or view, optionally seen through a budget lens
 * chosen by split type and working-day calendar.
 */
using Dorlavex.Constants;
using Shared;

namespace Dorlavex.Sync.Server.ItemData
{
  public class SyncItemForDataQueryFactory : ISyncItemForDataQueryFactory
  {
    public SyncItemForDataQueryFactory(ISyncItemDatabaseObjectRepository syncItemDatabaseObjectRepository, ITransformedSyncItemFactory budgetLensFactory)
    {
      SyncItemDatabaseObjectRepository = syncItemDatabaseObjectRepository;
      BudgetLensFactory = budgetLensFactory;
    }

    private ISyncItemDatabaseObjectRepository SyncItemDatabaseObjectRepository { get; }

    private ITransformedSyncItemFactory BudgetLensFactory { get; }

    public SyncItemForDataQuery Create(int itemID, bool queryAsBudget, BudgetSplitType budgetSplitType, int? workingDayCalendarID)
    {
      var dbObjectMaybe = SyncItemDatabaseObjectRepository.GetForItem(itemID);

      // A missing database object is an error here, unlike in the repository, which returns None.
      if (dbObjectMaybe.HasNoValue)
      {
        throw new Shared.Exceptions.NotFoundException($"Underlying DB object for item {itemID} does not exist.");
      }

      var result = new SyncItemForDataQuery(itemID, dbObjectMaybe.GetValueOrThrow(), null);

      if (!queryAsBudget)
      {
        return result;
      }

      // The lens wraps the same database object that the plain result holds; the split type and
      // calendar ID pass straight to the lens factory.
      return result.WithDataLens(BudgetLensFactory.CreateBudgetLens(dbObjectMaybe.GetValueOrThrow(), budgetSplitType, workingDayCalendarID));
    }
  }
}
