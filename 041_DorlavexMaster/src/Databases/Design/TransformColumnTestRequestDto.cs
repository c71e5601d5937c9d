/*
 * Carries a transform column expression to test, along with the item settings that identify the
 * item. SyncItemKey builds a new key from ItemID, ItemUsedAsBudgetItem, BudgetSplitType and
 * WorkingDayCalendarID each time it is read.
 */
using Dorlavex.Constants;
using Dorlavex.Master.Contexts.Item;

namespace Dorlavex.Master.Databases.Design
{
    public class TransformColumnTestRequestDto
    {
        public string ColumnName { get; set; }
        public string Expression { get; set; }
        public int ItemID { get; set; }
        public bool ItemUsedAsBudgetItem { get; set; }
        public BudgetSplitType BudgetSplitType { get; set; }
        public int? WorkingDayCalendarID { get; set; }

        public SyncItemKey SyncItemKey => new SyncItemKey(ItemID, ItemUsedAsBudgetItem, BudgetSplitType, WorkingDayCalendarID);
    }
}
