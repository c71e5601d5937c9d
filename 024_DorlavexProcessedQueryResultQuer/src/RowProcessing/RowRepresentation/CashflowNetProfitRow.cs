using static Dorlavex.Models.TableResult;
using System.Collections.Generic;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.RowRepresentation
{
    /// <summary>
    /// A specialised class that behaves with know characteristics in the result format for Cashflow queries.
    /// </summary>
    class CashflowNetProfitRow : DerivedRow
    {
        /// <summary>
        /// Recognised from a row keyed "Net Profit" in cash-flow queries.
        /// </summary>
        public CashflowNetProfitRow(Row row, IList<Row> parentCollection)
            : base(row, parentCollection)
        { }

        /// <summary>
        /// This row is always moved to the first position among its siblings.
        /// </summary>
        protected override int AlwaysAt => 0;
    }
}
