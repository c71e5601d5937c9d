namespace Dorlavex.Constants
{
    public enum BudgetSplitType
    {
        /// <summary>
        /// Stored values are explicit, so renumbering breaks persisted data.
        /// </summary>
        None = 0,

        WorkingDays = 1,

        /// <summary>
        ///     Budgets will be measured in 365 days in a year, consistent for all budgets.
        /// </summary>
        CalendarDays = 2
    }
}
