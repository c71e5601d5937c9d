/*
 * Names the SQL SQRT function over one expression through MathematicalFunction's FunctionName
 * hook.
 */
namespace Dorlavex.FluentSql.Function
{
    public class SqrtFunction : MathematicalFunction
    {
        internal SqrtFunction(Expression.SQLExpression expression) : base(expression)
        { }

        protected override string FunctionName => "SQRT";
    }
}
