namespace Dorlavex.Rebates.Helpers
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// Extensions to DataRow.
    /// </summary>
    public static class DataRowExtensions
    {
        /// <summary>
        /// Converts the provided <see cref="DataRow"/> data to a <see cref="IDictionary{String, Object}"/>.
        /// </summary>
        /// <param name="transactionDetail">A transaction's data.</param>
        /// <returns>The transaction's data as a dictionary.</returns>
        public static IDictionary<string, object> ToDictionary(this DataRow transactionDetail)
        {
            // Keys are the column names and values are taken by ordinal; DBNull values are kept as
            // they are, not turned into null.
            return transactionDetail.Table.Columns.Cast<DataColumn>().ToDictionary(col => col.ColumnName, col => transactionDetail[col.Ordinal]);
        }
    }
}
