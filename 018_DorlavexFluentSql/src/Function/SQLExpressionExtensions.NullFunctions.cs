/*
 * Extension methods that wrap an expression in an IsNull node, with a fallback value, or in an
 * IsNumeric node.
 */
namespace Dorlavex.FluentSql.Function
{
	using Dorlavex.FluentSql.Expression;

	public static partial class SQLExpressionExtensions
	{
		#region NullFunctions

		public static SQLExpression IsNull(this SQLExpression expression, SQLExpression defaultValue) => new IsNullFunction(expression, defaultValue);

		public static SQLExpression IsNumeric(this SQLExpression expression) => new IsNumericFunction(expression);

		#endregion NullFunctions
	}
}
