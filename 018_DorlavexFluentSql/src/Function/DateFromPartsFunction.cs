/*
 * Renders DATEFROMPARTS(year, month, day) from three expressions stored in the base slots. The SQL
 * reads each slot's Value and relies on the constructor having filled all three.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class DateFromPartsFunction : DateAndTimePartsFunction
    {
        public DateFromPartsFunction(
            SQLExpression yearExpression,
            SQLExpression monthExpression,
            SQLExpression dayExpression
            )
        {
            _yearExpression = yearExpression;
            _monthExpression = monthExpression;
            _dayExpression = dayExpression;
        }

        public override string SQL => $"DATEFROMPARTS({_yearExpression.Value.SQL}, {_monthExpression.Value.SQL}, {_dayExpression.Value.SQL})";
    }
}
