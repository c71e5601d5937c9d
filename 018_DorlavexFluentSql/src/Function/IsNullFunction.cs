/*
 * Renders ISNULL with a checked expression and a replacement value. It overrides the
 * single-argument SQL of SystemFunction to add the second argument and yields both expressions as
 * children in argument order.
 */
namespace Dorlavex.FluentSql.Function
{
    using System.Collections.Generic;
    using Dorlavex.FluentSql.Expression;

    public class IsNullFunction : SystemFunction
    {
        private readonly SQLExpression _defaultValue;

        internal IsNullFunction(SQLExpression expression, SQLExpression defaultValue)
            : base(expression)
        {
            _defaultValue = defaultValue;
        }

        public override string SQL => $"{FunctionName}({_expression.SQL}, {_defaultValue.SQL})";

        protected override string FunctionName => "ISNULL";

        public override IEnumerable<ISQLElement> Children 
        {
            get
            {
                yield return _expression;
                yield return _defaultValue;
            } 
        }
    }
}
