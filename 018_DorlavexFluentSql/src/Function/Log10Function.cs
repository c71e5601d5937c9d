/*
 * Names the SQL LOG10 function over one expression through MathematicalFunction's FunctionName
 * hook.
 */
namespace Dorlavex.FluentSql.Function
{
    public class Log10Function : MathematicalFunction
    {
        internal Log10Function(Expression.SQLExpression expression) : base(expression)
        { }

        protected override string FunctionName => "LOG10";
    }
}
