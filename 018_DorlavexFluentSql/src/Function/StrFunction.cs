/*
 * Renders STR from a value expression plus optional length and decimal-places expressions held as
 * Maybe values. The constructor enforces that decimal places never come without a length, and
 * Children yields only the arguments that are present, in argument order.
 */
namespace Dorlavex.FluentSql.Function
{
    using CSharpFunctionalExtensions;
    using System;
    using System.Collections.Generic;
    using Dorlavex.FluentSql.Expression;

    public class StrFunction : StringFunction
    {
        private readonly Maybe<SQLExpression> _length;
        private readonly Maybe<SQLExpression> _decimalPlaces;

        internal StrFunction(SQLExpression expression, Maybe<SQLExpression> length, Maybe<SQLExpression> decimalPlaces)
            : base(expression)
        {
            // STR arguments are positional, so decimal places cannot be given without a length
            // before them; a length alone is accepted.
            if (decimalPlaces.HasValue && length.HasNoValue)
            {
                throw new ArgumentException("STR function cannot have a decimal places argument without a length argument.");
            }

            _length = length;
            _decimalPlaces = decimalPlaces;
        }

        /// <summary>
        /// Map turns each present expression into its SQL text and leaves an absent one as None
        /// before ChooseArguments receives all three pieces.
        /// </summary>
        public override string SQL => $"STR({ChooseArguments(_stringExpression.SQL, _length.Map(expr => expr.SQL), _decimalPlaces.Map(expr => expr.SQL))})";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _stringExpression;

                if(_length.HasValue)
                {
                    yield return _length.Value;
                }

                if(_decimalPlaces.HasValue)
                {
                    yield return _decimalPlaces.Value;
                }
            }
        }
    }
}
