/*
 * Names the SQL TAN function over one expression through MathematicalFunction's FunctionName hook.
 */
namespace Dorlavex.FluentSql.Function
{
    public class TanFunction : MathematicalFunction
    {
        internal TanFunction(Expression.SQLExpression expression) : base(expression)
        { }

        protected override string FunctionName => "TAN";
    }
}
