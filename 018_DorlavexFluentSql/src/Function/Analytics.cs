/*
 * Builds window-function contexts for FIRST_VALUE. The parameterless overload passes an empty
 * Maybe to WindowMethod.FirstValue, and the other passes the given expression. Each call hands the
 * method to WindowFunctionContext.GetNewContext.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public static class Analytics
    {
        public static WindowFunctionContext FirstValue() =>
            WindowFunctionContext.GetNewContext(WindowMethod.FirstValue(Maybe<SQLExpression>.None));

        public static WindowFunctionContext FirstValue(
            SQLExpression expression) =>
            WindowFunctionContext.GetNewContext(
                WindowMethod.FirstValue(expression));
    }
}
