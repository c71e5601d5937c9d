/*
 * Base for system functions that render as NAME(argument). Subclasses supply FunctionName, and the
 * default SQL and Children use the single stored expression. Subclasses with more arguments
 * override both, as IsNullFunction does.
 */
namespace Dorlavex.FluentSql.Function
{
    using System.Collections.Generic;
    using Dorlavex.FluentSql.Expression;

    public abstract class SystemFunction : ScalarFunction
    {
        protected readonly SQLExpression _expression;

        internal SystemFunction(SQLExpression expression)
        {
            _expression = expression;
        }

        public override string SQL => $"{FunctionName}({_expression.SQL})";

        override public IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _expression;
            }
        }

        protected abstract string FunctionName { get; }
    }
}
