/*
 * Abstract base for metadata functions that wrap one expression: subclasses supply FunctionName,
 * and Children reports that expression as the only child.
 */
using System.Collections.Generic;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public abstract class MetadataFunction : ScalarFunction
    {
        protected readonly SQLExpression _expression;

        internal MetadataFunction(SQLExpression expression)
        {
            _expression = expression;
        }

        /// <summary>
        /// A subclass named F over an expression rendering x yields F(x).
        /// </summary>
        public override string SQL => $"{FunctionName}({_expression.SQL})";
        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _expression;
            }
        }

        protected abstract string FunctionName { get; }
    }
}
