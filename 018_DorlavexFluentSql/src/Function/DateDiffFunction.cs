/*
 * Emits DATEDIFF between the start date held by the base class and a separate end date expression,
 * measured in the given date part.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class DateDiffFunction : DateExpressionFunction
    {
        private readonly DatePart _datePart;
        /// <summary>
        /// End of the range; the start is the inherited date expression.
        /// </summary>
        private readonly SQLExpression _endDatexpression;

        internal DateDiffFunction(SQLExpression expression, DatePart datePart, SQLExpression endDateExpression)
            : base(expression)
        {
            _datePart = datePart;
            _endDatexpression = endDateExpression;
        }

        /// <summary>
        /// The start date comes before the end date, matching the constructor's order of
        /// expression, then endDateExpression.
        /// </summary>
        public override string SQL => $"DATEDIFF({_datePart.SQL}, {_dateExpression.SQL}, {_endDatexpression.SQL})";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                // Yields start, part and end, replacing the base list, which holds the start date
                // only.
                yield return _dateExpression;
                yield return _datePart;
                yield return _endDatexpression;
            }
        }
    }
}
