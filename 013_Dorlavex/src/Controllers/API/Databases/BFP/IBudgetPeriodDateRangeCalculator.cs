/*
 * Turns a budget period type and period text, with an optional custom period name, into a date
 * range.
 */
using Dorlavex.Master.BFP.Models;
using Shared.Time;

namespace Dorlavex.Controllers.API.Databases.BFP
{
    public interface IBudgetPeriodDateRangeCalculator
    {
        DateRange GetPeriodDateRange(BudgetPeriodType periodType, string period, string customPeriodName = null);
    }
}
