/*
 * Builds a SQL LOG call over an expression and an optional base held as a Maybe. The text passes
 * the expression's SQL and the mapped base to ChooseArguments, while Children lists the expression
 * first and then any base.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using static CSharpFunctionalExtensions.MaybeExtensions;

namespace Dorlavex.FluentSql.Function
{
    public class LogFunction : MathematicalFunction
    {
        /// <summary>
        /// Starts as None, so the one-argument constructor leaves the call without a base.
        /// </summary>
        private readonly Maybe<SQLExpression> _logBase = Maybe<SQLExpression>.None;

        internal LogFunction(SQLExpression expression) : base(expression)
        { }

        internal LogFunction(SQLExpression expression, Maybe<SQLExpression> logBase) : base(expression)
        {
            _logBase = logBase;
        }

        /// <summary>
        /// Map keeps an absent base as None rather than producing a string.
        /// </summary>
        public override string SQL => $"{FunctionName}({ChooseArguments(_expression.SQL, _logBase.Map(expr => expr.SQL))})";
        protected override string FunctionName => "LOG";
        public override System.Collections.Generic.IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _expression;
                // The base is yielded only when one was given.
                if (_logBase.HasValue)
                    yield return _logBase.Value;
            }
        }
    }
}
