/*
 * Starts an UPDATE chain. Top wraps a row count or a percentage for a later Table call, while
 * Table goes straight to the clause with no TOP.
 */
using Dorlavex.FluentSql.DataDefinition;
using Dorlavex.FluentSql.Query;
using Dorlavex.FluentSql.Units;

namespace Dorlavex.FluentSql.DataManipulation
{
    public static class Update
    {
        public static UpdateTopClause Top(long expression) => new UpdateTopClause(new TopClause(expression));

        public static UpdateTopClause Top(Percentage expression) => new UpdateTopClause(new TopClause(expression));

        public static UpdateClause Table(Table table) => new UpdateClause(table);
    }
}
