/*
 * Emits TODATETIMEOFFSET for a date expression and an offset expression, reporting both as
 * children in argument order.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class ToDateTimeOffsetFunction : DateExpressionFunction
    {
        private readonly SQLExpression _offset;

        internal ToDateTimeOffsetFunction(SQLExpression expression, SQLExpression offset)
            : base(expression)
        {
            _offset = offset;
        }

        /// <summary>
        /// The date comes first and the offset second, matching the constructor's parameter order.
        /// </summary>
        public override string SQL => $"TODATETIMEOFFSET({_dateExpression.SQL}, {_offset.SQL})";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                // The offset is added after the date so that tree walks also reach it.
                yield return _dateExpression;
                yield return _offset;
            }
        }
    }
}
