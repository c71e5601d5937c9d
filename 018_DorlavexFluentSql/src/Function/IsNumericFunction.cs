/*
 * Supplies only the ISNUMERIC name; SystemFunction renders the single-argument call and its one
 * child from it.
 */
namespace Dorlavex.FluentSql.Function
{
    using Dorlavex.FluentSql.Expression;

    public class IsNumericFunction : SystemFunction
    {
        internal IsNumericFunction(SQLExpression expression)
            : base(expression)
        {
        }

        protected override string FunctionName => "ISNUMERIC";
    }
}
