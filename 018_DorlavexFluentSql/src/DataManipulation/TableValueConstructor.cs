/*
 * Builds the VALUES list of rows, starting from one row and growing immutably. WithValues returns
 * a new constructor with one more row, or an Error once the row limit is reached. Null entries in
 * a row are replaced with the Null literal, so every cell renders as SQL. Children flattens the
 * cells row by row.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression.Literal;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.DataManipulation
{
    public class TableValueConstructor : ISQLElement
    {
        private readonly List<List<RowValueExpression>> _rows;
        private const int VALUES_CLAUSE_MAX_ROWS = 1000;

        internal TableValueConstructor(IEnumerable<RowValueExpression> expressions)
        {
            _rows = new List<List<RowValueExpression>>()
            {
                expressions.Select(e => e ?? Null.Value).ToList()
            };
        }

        private TableValueConstructor(IEnumerable<IEnumerable<RowValueExpression>> rows)
        {
            _rows = rows.Select(r => r.ToList()).ToList();
        }

        internal Result<TableValueConstructor, Error> WithValues(IEnumerable<RowValueExpression> expressions)
        {
            // The check runs before appending, so a constructor with 999 rows can still grow to
            // 1000, and one with 1000 rows fails.
            if (_rows.Count >= VALUES_CLAUSE_MAX_ROWS)
            {
                return ValuesClauseHasTooManyRows;
            }

            return new TableValueConstructor(_rows.Append(expressions.Select(e => e ?? Null.Value).ToList()));

        }

        public int RowCount => _rows.Count;

        private static Error ValuesClauseHasTooManyRows => new Error($"Values clause Cannot have more than {VALUES_CLAUSE_MAX_ROWS} rows.");

        /// <summary>
        /// Each row renders as a parenthesised, comma-separated list, and the rows are separated by
        /// commas. For example, two rows of two cells give VALUES (a, b), (c, d).
        /// </summary>
        public string SQL => "VALUES " + string.Join(", ", _rows.Select(e => GetRowValueExpressionListSQL(e)));

        private static string GetRowValueExpressionListSQL(List<RowValueExpression> row)
        {
            return "(" + string.Join(", ", row.Select(e => e.SQL)) + ")";
        }

        public IEnumerable<ISQLElement> Children
        {
            get
            {
                foreach (var row in _rows)
                {
                    foreach (var column in row)
                    {
                        yield return column;
                    }
                }
            }
        }
    }
}
