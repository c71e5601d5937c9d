/*
 * Extension methods that wrap an expression in an OrderByExpression with an ascending or
 * descending SortOrder. Asc and Desc build exactly what Ascending and Descending build, and each
 * call gets a new SortOrder instance.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Query
{
    public static class SQLExpressionExtensions
    {
        public static OrderByExpression Ascending(this SQLExpression value)
        {
            return new OrderByExpression(value, SortOrder.Ascending);
        }

        public static OrderByExpression Asc(this SQLExpression value)
        {
            return new OrderByExpression(value, SortOrder.Ascending);
        }

        public static OrderByExpression Descending(this SQLExpression value)
        {
            return new OrderByExpression(value, SortOrder.Descending);
        }

        public static OrderByExpression Desc(this SQLExpression value)
        {
            return new OrderByExpression(value, SortOrder.Descending);
        }
    }
}
