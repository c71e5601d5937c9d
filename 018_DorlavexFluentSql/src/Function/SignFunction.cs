/*
 * Names the SQL SIGN function over one expression through MathematicalFunction's FunctionName
 * hook.
 */
namespace Dorlavex.FluentSql.Function
{
    public class SignFunction : MathematicalFunction
    {
        internal SignFunction(Expression.SQLExpression expression) : base(expression)
        { }

        protected override string FunctionName => "SIGN";
    }
}
