/*
 * Budget period granularity. With no explicit values, Day is 0, Month is 1, Year is 2 and Custom
 * is 3.
 */
namespace Dorlavex.Master.BFP.Models
{
    public enum BudgetPeriodType
    {
        Day,
        Month,
        Year,
        Custom,
    }
}
