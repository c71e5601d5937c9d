using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.Rebates.Handlers;

namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Holds a precomputed total, the transaction rows, or both, for one cumulative period.
    /// </summary>
    public record CumulativePeriodTransactions
    {
        internal CalculatedTotal? CalculatedTotal { get; set; }
        internal IEnumerable<CalculationTransaction>? TransactionDetails { get; set; }

        internal void AddCalculatedTotalAndTransactions(CalculatedTotal ct, DataTable transactionDetails)
        {
            // Select is deferred, so rows are converted again on each enumeration and later
            // changes to the DataTable are seen.
            TransactionDetails = transactionDetails.AsEnumerable().Select(CalculationTransaction.ConvertFromDataRow);
            AddCalculatedTotal(ct);
        }

        internal void AddCalculatedTotal(CalculatedTotal? ct)
        {
            // A null total keeps any total already stored.
            if (ct is null)
            {
                return;
            }

            CalculatedTotal = ct;
        }

        internal CalculatedTotal? GetCalculatedTotal(string measure)
        {
            // This is the second case - where the queries are expeded to be run one after another
            // Note since this is in the C# Application (not SQL Code)
            // That there will be no performance issue with having N+1 queries

            if (CalculatedTotal is not null && CalculatedTotal.Measure == measure)
            {
                // A stored total is reused only when it is for the same measure.
                return CalculatedTotal;
            }

            // Otherwise the total is summed from the rows. A period without rows, such as the
            // placeholder partial period that aligns a parent with its child, has no total.
            if (TransactionDetails is null)
            {
                return null;
            }

            return new CalculatedTotal
            {
                Measure = measure,
                Value = TransactionDetails.Sum(t => t.BracketBasis(measure)),
            };
        }
    }
}
