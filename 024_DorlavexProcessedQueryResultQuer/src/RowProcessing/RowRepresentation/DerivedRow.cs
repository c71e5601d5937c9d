/*
 * Picks out rows that must sit at a fixed position among their siblings and later moves them
 * there. Only a row keyed "Net Profit" in a cashflow query qualifies, and it becomes a
 * CashflowNetProfitRow.
 */
namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.RowRepresentation
{
    using System.Collections.Generic;
    using static Dorlavex.Models.TableResult;

    /// <summary>
    /// A base class for creating Derived Rows. Used to reorder rows.
    /// </summary>
    abstract class DerivedRow
    {
        abstract protected int AlwaysAt { get; }

        /// <summary>
        /// Returns null for a non-cashflow query, a null sibling list or any other key, so callers
        /// can add the result only when one exists.
        /// </summary>
        static public DerivedRow CreateFrom(bool isCashflowQuery, Row row, IList<Row> parentCollection)
        {
            if (!isCashflowQuery || parentCollection == null)
            {
                return null;
            }

            if ("Net Profit" == row.Key)
            {
                return new CashflowNetProfitRow(row, parentCollection);
            }

            return null;
        }

        protected DerivedRow(Row row, IList<Row> parentCollection)
        {
            Value = row;
            ParentCollection = parentCollection;
        }

        public Row Value { get; private set; }

        IList<Row> ParentCollection { get; }

        public void EnforceCharacteristics()
        {
            // Remove followed by Insert moves the row instead of duplicating it; with AlwaysAt 0
            // the Net Profit row becomes first among its siblings, and its Links are then emptied.
            ParentCollection.Remove(Value);
            ParentCollection.Insert(AlwaysAt, Value);
            Value.Links.Clear();
        }
    }
}
