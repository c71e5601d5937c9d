/*
 * Builds SMALLDATETIMEFROMPARTS from year, month, day, hour and minute expressions, which are
 * stored in the inherited part fields.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class SmallDateTimeFromPartsFunction : DateAndTimePartsFunction
    {
        public SmallDateTimeFromPartsFunction(
            SQLExpression yearExpression,
            SQLExpression monthExpression,
            SQLExpression dayExpression,
            SQLExpression hourExpression,
            SQLExpression minuteExpression)
        {
            _yearExpression = yearExpression;
            _monthExpression = monthExpression;
            _dayExpression = dayExpression;
            _hourExpression = hourExpression;
            _minuteExpression = minuteExpression;
        }

        /// <summary>
        /// Each of the five parts is read through Value, so every one must hold an expression; this
        /// class does not override Children.
        /// </summary>
        public override string SQL
            => $"SMALLDATETIMEFROMPARTS({_yearExpression.Value.SQL}, {_monthExpression.Value.SQL}, {_dayExpression.Value.SQL}, {_hourExpression.Value.SQL}, {_minuteExpression.Value.SQL})";
    }
}
