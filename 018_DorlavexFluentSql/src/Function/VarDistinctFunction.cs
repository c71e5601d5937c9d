/*
 * Variance aggregate that passes distinct: true to AggregateFunction and supplies the function
 * name VAR.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class VarDistinctFunction : AggregateFunction
    {
        internal VarDistinctFunction(SQLExpression expression) : base(expression, distinct: true) { }
        protected override string FunctionName => "VAR";
    }
}
