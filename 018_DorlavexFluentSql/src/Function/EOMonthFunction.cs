/*
 * Emits EOMONTH for a date expression with an optional month offset, passing that offset to
 * ChooseArguments as a Maybe of its SQL.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class EOMonthFunction : DateExpressionFunction
    {
        private readonly Maybe<SQLExpression> _monthToAdd;

        internal EOMonthFunction(SQLExpression expression, Maybe<SQLExpression> monthToAdd)
            : base(expression)
        {
            _monthToAdd = monthToAdd;
        }

        /// <summary>
        /// The date always comes first; the months-to-add argument is present only when the Maybe
        /// holds an expression.
        /// </summary>
        public override string SQL => $"EOMONTH({ChooseArguments(_dateExpression.SQL, _monthToAdd.Map(expr => expr.SQL))})";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _dateExpression;
                // The month offset is a child only when supplied, so a plain EOMONTH has the date
                // as its only child.
                if (_monthToAdd.HasValue)
                {
                    yield return _monthToAdd.Value;
                }
            }
        }
    }
}
