/*
 * Renders DATETIMEFROMPARTS with seven arguments: year, month, day, hour, minute, seconds and
 * milliseconds, each taken from the base slot set in the constructor.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class DateTimeFromPartsFunction : DateAndTimePartsFunction
    {
        /// <summary>
        /// Uses the milliseconds slot rather than fractions and leaves fractions and precision
        /// empty, so Children yields seven expressions in year-to-milliseconds order.
        /// </summary>
        public DateTimeFromPartsFunction(
            SQLExpression yearExpression,
            SQLExpression monthExpression,
            SQLExpression dayExpression,
            SQLExpression hourExpression,
            SQLExpression minuteExpression,
            SQLExpression secondsExpression,
            SQLExpression millisecondsExpression
        )
        {
            _yearExpression = yearExpression;
            _monthExpression = monthExpression;
            _dayExpression = dayExpression;
            _hourExpression = hourExpression;
            _minuteExpression = minuteExpression;
            _secondsExpression = secondsExpression;
            _millisecondsExpression = millisecondsExpression;
        }

        public override string SQL =>
            $"DATETIMEFROMPARTS(" +
            $"{_yearExpression.Value.SQL}, {_monthExpression.Value.SQL}, {_dayExpression.Value.SQL}, " +
            $"{_hourExpression.Value.SQL}, {_minuteExpression.Value.SQL}, {_secondsExpression.Value.SQL}, " +
            $"{_millisecondsExpression.Value.SQL})";
    }
}
