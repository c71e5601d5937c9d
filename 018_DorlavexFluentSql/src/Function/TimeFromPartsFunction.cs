/*
 * Builds TIMEFROMPARTS from hour, minute, seconds, fraction and precision expressions, which are
 * stored in the inherited part fields.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class TimeFromPartsFunction : DateAndTimePartsFunction
    {
        public TimeFromPartsFunction(
            SQLExpression hourExpression,
            SQLExpression minuteExpression,
            SQLExpression secondsExpression,
            SQLExpression fractionsExpression,
            SQLExpression precisionExpression)
        {
            _hourExpression = hourExpression;
            _minuteExpression = minuteExpression;
            _secondsExpression = secondsExpression;
            _fractionsExpression = fractionsExpression;
            _precisionExpression = precisionExpression;
        }

        /// <summary>
        /// All five parts are read through Value and written in the function's argument order, so
        /// each must hold an expression before SQL is read; this class does not override Children.
        /// </summary>
        public override string SQL
            => $"TIMEFROMPARTS({_hourExpression.Value.SQL}, {_minuteExpression.Value.SQL}, {_secondsExpression.Value.SQL}, {_fractionsExpression.Value.SQL}, {_precisionExpression.Value.SQL})";
    }
}
