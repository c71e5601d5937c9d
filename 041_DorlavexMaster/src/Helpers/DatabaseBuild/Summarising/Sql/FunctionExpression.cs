/*
 * Lets a Function stand as a predicate expression; the implicit conversion allows a Function to be
 * passed directly, and rendering uses the function's text.
 */
namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    internal class FunctionExpression
    {
        public FunctionExpression(Function function)
        {
            Function = function;
        }

        public static implicit operator FunctionExpression(Function function) => new FunctionExpression(function);

        private Function Function { get; }

        public override string ToString() => Function.ToString();
    }
}
