/*
 * Wraps a raw SQL expression as an output column, rendered as "expression as title". The
 * expression text is inserted verbatim into the generated SQL.
 */
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    internal class ExpressionColumn : OutputColumn
    {
        public ExpressionColumn(string expression, Identifier title)
        {
            Expression = expression;
            Title = title;
        }

        private string Expression { get; }

        public override string ToString()
        {
            return $"{Expression} as {Title}";
        }
    }
}
