/*
 * Base for functions applied to one date expression. It stores that expression for subclasses and
 * reports it as the only child unless a subclass overrides Children to add its extra arguments.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public abstract class DateExpressionFunction : DateAndTimeFunction
    {
        protected readonly SQLExpression _dateExpression;

        internal DateExpressionFunction(SQLExpression expression)
        {
            _dateExpression = expression;
        }

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _dateExpression;
            }
        }
    }
}
