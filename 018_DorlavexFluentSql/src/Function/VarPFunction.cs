/*
 * VARP aggregate on WindowableAggregateFunction that passes only the expression, plus the name
 * VARP.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class VarPFunction : WindowableAggregateFunction
    {
        internal VarPFunction(SQLExpression expression) : base(expression) {}
        protected override string FunctionName => "VARP";
    }
}
