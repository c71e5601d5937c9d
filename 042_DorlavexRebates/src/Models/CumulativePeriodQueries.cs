/*
 * Holds the optional transaction and total queries for a cumulative period.
 */
using Dorlavex.QueryModels;

namespace Dorlavex.Rebates.Models
{
    public record CumulativePeriodQueries
    {
        internal QueryXml? TransactionsQuery { get; set; }
        internal QueryXml? TotalQuery { get; set; }
    }
}
