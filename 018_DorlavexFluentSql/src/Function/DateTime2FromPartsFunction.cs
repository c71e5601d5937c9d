/*
 * Renders DATETIME2FROMPARTS with eight arguments in the order year, month, day, hour, minute,
 * seconds, fractions, precision. It fills the matching base slots, so the same expressions also
 * appear as children.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class DateTime2FromPartsFunction : DateAndTimePartsFunction
    {
        /// <summary>
        /// All eight parameters are required and positional. The milliseconds slot stays empty
        /// here, so Children lists year through seconds, then fractions and precision.
        /// </summary>
        public DateTime2FromPartsFunction(
            SQLExpression yearExpression,
            SQLExpression monthExpression,
            SQLExpression dayExpression,
            SQLExpression hourExpression,
            SQLExpression minuteExpression,
            SQLExpression secondsExpression,
            SQLExpression fractionsExpression,
            SQLExpression precisionExpression
        )
        {
            _yearExpression = yearExpression;
            _monthExpression = monthExpression;
            _dayExpression = dayExpression;
            _hourExpression = hourExpression;
            _minuteExpression = minuteExpression;
            _secondsExpression = secondsExpression;
            _fractionsExpression = fractionsExpression;
            _precisionExpression = precisionExpression;
        }

        /// <summary>
        /// Each argument is read from its slot's Value in the same order as the constructor
        /// parameters.
        /// </summary>
        public override string SQL =>
            $"DATETIME2FROMPARTS(" +
            $"{_yearExpression.Value.SQL}, {_monthExpression.Value.SQL}, {_dayExpression.Value.SQL}, " +
            $"{_hourExpression.Value.SQL}, {_minuteExpression.Value.SQL}, {_secondsExpression.Value.SQL}, " +
            $"{_fractionsExpression.Value.SQL}, {_precisionExpression.Value.SQL})";
    }
}
