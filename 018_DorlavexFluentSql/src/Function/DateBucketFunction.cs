/*
 * Produces a DATE_BUCKET call that groups a date into buckets of a fixed number of date-part
 * units. The optional origin is passed to ChooseArguments as a Maybe of its SQL.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class DateBucketFunction : DateExpressionFunction
    {
        private readonly DatePart _datePart;
        private readonly int _number;
        private readonly Maybe<SQLExpression> _origin;

        internal DateBucketFunction(SQLExpression expression, DatePart datePart, int number, Maybe<SQLExpression> origin)
            : base(expression)
        {
            _datePart = datePart;
            _number = number;
            _origin = origin;
        }

        /// <summary>
        /// The bucket width is written with int.ToString, so a width of 7 appears as 7 in the
        /// argument list.
        /// </summary>
        public override string SQL => $"DATE_BUCKET({ChooseArguments(_datePart.SQL, _number.ToString(), _dateExpression.SQL, _origin.Map(expr => expr.SQL))})";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _dateExpression;
                yield return _datePart;
                // The origin is a child only when it was supplied. The integer width is not an
                // ISQLElement, so it never appears among the children.
                if (_origin.HasValue)
                {
                    yield return _origin.Value;
                }
            }
        }
    }
}
