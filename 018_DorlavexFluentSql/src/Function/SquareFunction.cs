/*
 * Names the SQL SQUARE function over one expression through MathematicalFunction's FunctionName
 * hook.
 */
namespace Dorlavex.FluentSql.Function
{
    public class SquareFunction : MathematicalFunction
    {
        internal SquareFunction(Expression.SQLExpression expression) : base(expression)
        { }

        protected override string FunctionName => "SQUARE";
    }
}
