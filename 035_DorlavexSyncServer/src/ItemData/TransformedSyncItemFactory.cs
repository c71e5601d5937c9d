using Dorlavex.Constants;
using Dorlavex.Master.Abstractions;
using Shared;
using System;

namespace Dorlavex.Sync.Server.ItemData
{
  public class TransformedSyncItemFactory : ITransformedSyncItemFactory
  {
    public TransformedSyncItemFactory(IWorkingDaysAPI workingDaysAPI)
    {
      WorkingDaysAPI = workingDaysAPI;
    }

    private IWorkingDaysAPI WorkingDaysAPI { get; }

    /// <summary>
    /// None returns the plain budget lens, and the split lenses wrap it. A working-day split
    /// without a calendar ID throws ArgumentNullException, and any other split value throws
    /// ArgumentException.
    /// </summary>
    public SyncItemDataLens CreateBudgetLens(ISyncItemDbObject syncItemDbObject, BudgetSplitType budgetSplitType, int? workingDayCalendarID)
    {
      var budgetLens = new BudgetLens(syncItemDbObject);

      if (budgetSplitType == BudgetSplitType.None)
      {
        return budgetLens;
      }

      if (budgetSplitType == BudgetSplitType.WorkingDays)
      {
        if (!(workingDayCalendarID is int calId))
        {
          throw new ArgumentNullException(nameof(workingDayCalendarID));
        }

        return new WorkingDaysBudgetLens(budgetLens, WorkingDaysAPI, calId);
      }

      if (budgetSplitType == BudgetSplitType.CalendarDays)
      {
        return new BudgetByCalendarDaysLens(budgetLens);
      }

      throw new ArgumentException("Unknown BudgetSplitType.");
    }
  }
}
