/*
 * Carries what a budget publish needs: the budget, the period as a date range, the dimension
 * filters and the records to send.
 */
using Dorlavex.Master.BFP.Models;
using Shared.Time;
using System.Collections.Generic;

namespace Dorlavex.Master.BFP.BudgetPublish
{
    public class PublishBudgetCommand : IHasBudgetIDAndDatabaseID
    {
        public Budget Budget { get; set; }
        public int BudgetID { get; set; }
        public DateRange BudgetPeriod { get; set; }
        public int DatabaseID { get; set; }
        public IEnumerable<DimensionFilter> DimensionFilters { get; set; }
        public List<BudgetRecord> Records { get; set; }
    }
}
