/*
 * Starts a DELETE. Top wraps a row count or a Percentage in a TopClause and then waits for a
 * table; From goes straight to an unfiltered statement with no CTEs and no TOP.
 */
using Dorlavex.FluentSql.DataDefinition;
using Dorlavex.FluentSql.Query;
using Dorlavex.FluentSql.Units;

namespace Dorlavex.FluentSql.DataManipulation
{
    public static class Delete
    {
        public static DeleteTopClause Top(long expression)
        {
            return new DeleteTopClause(new TopClause(expression));
        }

        public static DeleteTopClause Top(Percentage expression)
        {
            return new DeleteTopClause(new TopClause(expression));
        }

        public static DeleteStatementCore From(Table table)
        {
            return new DeleteStatement(table);
        }
    }
}
