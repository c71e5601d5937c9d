using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    /// <summary>
    /// Renders FIRST_VALUE over an optional expression; with no expression the SQL becomes
    /// "FIRST_VALUE()".
    /// </summary>
    internal class FirstValueMethod : WindowMethod
    {
        private readonly Maybe<SQLExpression> _expression;

        public FirstValueMethod(Maybe<SQLExpression> expression)
        {
            _expression = expression;
        }

        /// <summary>
        /// An absent expression renders as empty parentheses instead of throwing.
        /// </summary>
        public override string SQL => "FIRST_VALUE(" + _expression.Map(expr => expr.SQL).GetValueOrDefault(string.Empty) + ")";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                // Reading Value on an empty Maybe throws, so Children yields the
                // expression only when it is present.
                if (_expression.HasValue)
                    yield return _expression.Value;
            }
        }
    }
}
