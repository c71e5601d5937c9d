/*
 * Builds a DATEADD call that shifts a date expression by an interval counted in the given date
 * part. The part, the interval and the date are each rendered from their own SQL.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class DateAddFunction : DateExpressionFunction
    {
        private readonly DatePart _datePart;
        private readonly SQLExpression _interval;

        internal DateAddFunction(SQLExpression expression, DatePart datePart, SQLExpression interval)
            : base(expression)
        {
            _datePart = datePart;
            _interval = interval;
        }

        /// <summary>
        /// Arguments follow DATEADD's order of part, interval, then date, although the date is the
        /// constructor's first argument.
        /// </summary>
        public override string SQL => $"DATEADD({_datePart.SQL}, {_interval.SQL}, {_dateExpression.SQL})";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                // Lists all three elements so that tree walks also reach the part and the
                // interval, not just the date the base class reports.
                yield return _dateExpression;
                yield return _datePart;
                yield return _interval;
            }
        }
    }
}
