/*
 * Renders TRY_CONVERT with the target type first and the expression second, followed by the style
 * number when one is given. The two-argument constructor forwards an empty style.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Functional;

namespace Dorlavex.FluentSql.Function
{
    public class TryConvertFunction : ConversionFunction
    {
        internal TryConvertFunction(SQLExpression expression, IDataType dataType) : this(expression, dataType, Maybe<int>.None) {}

        /// <summary>
        /// The style is optional and becomes text through MapToString only at render time.
        /// </summary>
        private readonly Maybe<int> _style = Maybe<int>.None;

        internal TryConvertFunction(SQLExpression expression, IDataType dataType, Maybe<int> style) : base(expression, dataType)
        {
            _style = style;
        }

        public override string SQL => "TRY_CONVERT(" + ChooseArguments(_dataType.SQL, _expression.SQL, _style.MapToString()) + ")";
    }
}
