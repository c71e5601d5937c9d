/*
 * Renders CONVERT with the target type as the first argument and the expression second, followed
 * by the style number when one is given. The two-argument constructor forwards an empty style.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Functional;

namespace Dorlavex.FluentSql.Function
{
    public class ConvertFunction : ConversionFunction
    {
        internal ConvertFunction(SQLExpression expression, IDataType dataType) : this(expression, dataType, Maybe<int>.None) {}

        /// <summary>
        /// Passing a style is optional; it is turned into text with MapToString only when
        /// rendering.
        /// </summary>
        private readonly Maybe<int> _style = Maybe<int>.None;

        internal ConvertFunction(SQLExpression expression, IDataType dataType, Maybe<int> style) : base(expression, dataType)
        {
            _style = style;
        }

        public override string SQL => "CONVERT(" + ChooseArguments(_dataType.SQL, _expression.SQL, _style.MapToString()) + ")";
    }
}
