/*
 * Represents a table's column as an expression that renders the table's ShortIdentifier and the
 * column name joined by a dot.
 */
using Dorlavex.FluentSql.DataDefinition;
using Dorlavex.FluentSql.Expression;
using System.Collections.Generic;

namespace Dorlavex.FluentSql.Query
{
    public class Column : SQLExpression
    {
        readonly Table _table;
        readonly Identifier _columnName;

        internal string TableShortIdentifier => _table.ShortIdentifier;
        internal Identifier ColumnName => _columnName;

        public Column(Table table, Identifier columnName)
        {
            _table = table;
            _columnName = columnName;
        }

        /// <summary>
        /// The column name goes through string interpolation, so its ToString supplies the text.
        /// </summary>
        public override string SQL => $"{_table.ShortIdentifier}.{_columnName}";

        /// <summary>
        /// Child elements are the table first, then the column name.
        /// </summary>
        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _table;
                yield return _columnName;
            }
        }
    }
}
