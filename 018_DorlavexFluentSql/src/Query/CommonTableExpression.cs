/*
 * Builds common table expressions for a WITH clause. CTE.With starts a CTEDefinition from a table
 * and optional column names. CommonTableExpression renders a table header, an optional column list
 * and an optional AS block holding an indented query. CTECollection holds expressions immutably:
 * each With returns a new collection or definition, and Select attaches the held expressions to a
 * successful select-statement result.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.DataDefinition;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Functional;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Query
{
    public static class CTE
    {
        public static CTEDefinition With(Table table) => new CTEDefinition(table, new List<Identifier>());
        public static CTEDefinition With(Table table, params Identifier[] columnNames) => new CTEDefinition(table, columnNames);
    }

    public class CommonTableExpression : ISQLElement
    {
        protected readonly Table _table;
        protected readonly List<Identifier> _columnNames;
        protected readonly Maybe<QueryExpression> _queryExpression;

        internal CommonTableExpression(Table table, IEnumerable<Identifier> columnNames, Maybe<QueryExpression> queryDefinition)
        {
            _table = table;
            _columnNames = columnNames.ToList();
            _queryExpression = queryDefinition;
        }

        /// <summary>
        /// Lines are joined with CRLF. The first is the table source plus a space, followed by the
        /// column list when any column names exist. The AS block, with the query tab-indented
        /// inside parentheses, is added only when a query is present.
        /// </summary>
        public string SQL =>
            string.Join("\r\n",
                new List<Maybe<string>>
                {
                        _table.TableSourceSQL + " " + (
                            _columnNames.Any()
                                ? ExpressionListSQL
                                : string.Empty
                        ),
                        _queryExpression.Map(qd => "AS\r\n(\r\n" + qd.SQL.Indent() + "\r\n)")
                }
                .Choose())
              ?? "";

        private string ExpressionListSQL
        {
            get
            {
                // More than three columns, or any column whose SQL is longer than 40 characters,
                // puts one column per line. For example, columns a and b give "( a, b )". Columns
                // a, b, c and d give "(", each column on its own line, then ")", all tab-indented
                // by IndentIfMultiLine.
                bool mustBeMultiLine = (_columnNames.Count > 3)
                    || _columnNames.Any(e => e.SQL.Length > 40);
                var expressionSeparator = mustBeMultiLine ? ",\r\n" : ", ";
                var indentText = mustBeMultiLine ? "\r\n" : " ";
                return ("(" + indentText + string.Join(expressionSeparator, _columnNames.Select(e => e.SQL)) + indentText + ")").IndentIfMultiLine();
            }
        }

        public IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _table;
                foreach (var columnName in _columnNames)
                {
                    yield return columnName;
                }
                if (_queryExpression.HasValue)
                {
                    yield return _queryExpression.Value;
                }
            }
        }
    }

    public class CTECollection
    {
        protected readonly List<CommonTableExpression> _ctes;

        internal CTECollection()
        {
            _ctes = new List<CommonTableExpression>();
        }

        CTECollection(IEnumerable<CommonTableExpression> ctes)
        {
            _ctes = ctes.ToList();
        }

        /// <summary>
        /// Appends through List.With, so this collection's list is copied and never changed.
        /// </summary>
        internal CTECollection With(CommonTableExpression cte)
            => new CTECollection(_ctes.With(cte));

        public CTEDefinition With(Table table)
            => new CTEDefinition(this, table, new List<Identifier>());

        public CTEDefinition With(Table table, params Identifier[] columnNames)
            => new CTEDefinition(this, table, columnNames);

        /// <summary>
        /// Uses Result Map: on failure the error passes through unchanged and no CTEs are attached.
        /// </summary>
        public IResult<SelectStatementCore, Error> Select<T>(IResult<T, Error> selectStatement)
            where T : SelectStatementCore =>
            selectStatement.Map(s => s.WithCTEs(_ctes));
    }
}
