/*
 * Builds DATETIMEOFFSETFROMPARTS from ten expressions: the inherited year-to-fraction and
 * precision parts, plus the hour and minute offsets held in this class. The inherited parts are
 * read through HasValue and Value, while the two offsets are plain expressions. SQL lists all ten
 * in the function's argument order, and Children walks the parts that are present, followed by the
 * offsets.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class DateTimeOffsetFromPartsFunction : DateAndTimePartsFunction
    {
        /// <summary>
        /// Unlike the inherited optional parts, the offsets are held as plain expressions, so they
        /// are always emitted, both in SQL and as children.
        /// </summary>
        private SQLExpression _hourOffsetExpression;
        private SQLExpression _minuteOffsetExpression;

        /// <summary>
        /// Every argument goes into an inherited field except the two offsets, which are stored in
        /// this class.
        /// </summary>
        public DateTimeOffsetFromPartsFunction(
            SQLExpression yearExpression,
            SQLExpression monthExpression,
            SQLExpression dayExpression,
            SQLExpression hourExpression,
            SQLExpression minuteExpression,
            SQLExpression secondsExpression,
            SQLExpression fractionsExpression,
            SQLExpression hourOffsetExpression,
            SQLExpression minuteOffsetExpression,
            SQLExpression precisionExpression)
        {
            _yearExpression = yearExpression;
            _monthExpression = monthExpression;
            _dayExpression = dayExpression;
            _hourExpression = hourExpression;
            _minuteExpression = minuteExpression;
            _secondsExpression = secondsExpression;
            _fractionsExpression = fractionsExpression;
            _hourOffsetExpression = hourOffsetExpression;
            _minuteOffsetExpression = minuteOffsetExpression;
            _precisionExpression = precisionExpression;
        }

        /// <summary>
        /// Every inherited part is read through Value, so each must hold an expression when SQL is
        /// built. The offsets sit between fractions and precision.
        /// </summary>
        public override string SQL
            => $"DATETIMEOFFSETFROMPARTS({_yearExpression.Value.SQL}, {_monthExpression.Value.SQL}, {_dayExpression.Value.SQL}, {_hourExpression.Value.SQL}, {_minuteExpression.Value.SQL}, {_secondsExpression.Value.SQL}, {_fractionsExpression.Value.SQL}, {_hourOffsetExpression.SQL}, {_minuteOffsetExpression.SQL}, {_precisionExpression.Value.SQL})";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                // Each inherited part is yielded only if it holds a value, so the child list can
                // be shorter than the SQL argument list.
                if (_yearExpression.HasValue)
                {
                    yield return _yearExpression.Value;
                }

                if (_monthExpression.HasValue)
                {
                    yield return _monthExpression.Value;
                }

                if (_dayExpression.HasValue)
                {
                    yield return _dayExpression.Value;
                }

                if (_hourExpression.HasValue)
                {
                    yield return _hourExpression.Value;
                }

                if (_minuteExpression.HasValue)
                {
                    yield return _minuteExpression.Value;
                }

                if (_secondsExpression.HasValue)
                {
                    yield return _secondsExpression.Value;
                }

                if (_millisecondsExpression.HasValue)
                {
                    yield return _millisecondsExpression.Value;
                }

                if (_fractionsExpression.HasValue)
                {
                    yield return _fractionsExpression.Value;
                }

                if (_precisionExpression.HasValue)
                {
                    yield return _precisionExpression.Value;
                }

                // The offsets are yielded last and unconditionally, after precision, which is a
                // different position from the one they take in the SQL text.
                yield return _hourOffsetExpression;
                yield return _minuteOffsetExpression;
            }
        }
    }
}
