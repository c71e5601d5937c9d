/*
 * Selects which rows the handler keeps: errors, zero totals, or results.
 */
namespace Dorlavex.Rebates.Handlers.GetUnpostedTransactionsForProject
{
    public enum UnpostedTransactionQueryRowFilter
    {
        Errors,
        NoResults,
        ResultsOnly
    }
}
