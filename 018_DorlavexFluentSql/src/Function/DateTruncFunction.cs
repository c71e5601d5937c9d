/*
 * Emits DATETRUNC for a date expression and a date part, with the part written first as the
 * function expects.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class DateTruncFunction : DateExpressionFunction
    {
        private readonly DatePart _datePart;

        internal DateTruncFunction(SQLExpression expression, DatePart datePart)
            : base(expression)
        {
            _datePart = datePart;
        }

        public override string SQL => $"DATETRUNC({_datePart.SQL}, {_dateExpression.SQL})";

        /// <summary>
        /// Adds the date part to the children, so walks over the tree see both arguments and not
        /// only the date.
        /// </summary>
        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _dateExpression;
                yield return _datePart;
            }
        }
    }
}
