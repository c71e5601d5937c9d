/*
 * Names the SQL SIN function over one expression through MathematicalFunction's FunctionName hook.
 */
namespace Dorlavex.FluentSql.Function
{
    public class SinFunction : MathematicalFunction
    {
        internal SinFunction(Expression.SQLExpression expression) : base(expression)
        { }

        protected override string FunctionName => "SIN";
    }
}
