/*
 * Renders table.column with a bare dot and no spaces. The string overload wraps the column as raw
 * text, so (new QuotedIdentifier("t"), "c") gives [t].c unless the column is passed as a
 * QuotedIdentifier.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References
{
    internal class ColumnReference : IQueryFragment
    {
        internal ColumnReference(IQueryFragment table, string columnName) : this(table, new StringContent(columnName))
        {
        }

        internal ColumnReference(IQueryFragment table, IQueryFragment column)
        {
            Table = table;
            Column = column;
        }

        internal IQueryFragment Column { get; }
        internal IQueryFragment Table { get; }
        public void Accept(IQueryShardCollector collector) => collector.Visit(this);
    }
}
