/*
 * Population variance aggregate that passes distinct: true to AggregateFunction and supplies the
 * name VARP.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class VarPDistinctFunction : AggregateFunction
    {
        internal VarPDistinctFunction(SQLExpression expression) : base(expression, distinct: true) { }
        protected override string FunctionName => "VARP";
    }
}
