/*
 * Renders "TOP (n)", followed by " PERCENT" when the clause is a percentage. Both public forms
 * store the number as a decimal, and only the Percentage overload sets the flag. TopClause(10)
 * renders "TOP (10)", and a Percentage of 12.5 renders "TOP (12.5) PERCENT".
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dorlavex.FluentSql.Units;

namespace Dorlavex.FluentSql.Query
{
    public class TopClause : ISQLElement
    {
        private readonly decimal _expression;
        private readonly bool _isPercentage;

        internal TopClause(decimal expression, bool isPercentage)
        {
            _expression = expression;
            _isPercentage = isPercentage;
        }

        /// <summary>
        /// Every long value converts to decimal exactly, so row counts keep all their digits.
        /// </summary>
        internal TopClause(long expression) : this(expression, false)
        {

        }



        internal TopClause(Percentage expression) : this(expression.Value, true)
        { }

        /// <summary>
        /// The leading space separates PERCENT from the closing parenthesis.
        /// </summary>
        private string IsPercentageSQL => _isPercentage ? " PERCENT" : "";

        /// <summary>
        /// The decimal is formatted with the invariant culture, so the number text does not vary between
        /// cultures.
        /// </summary>
        public string SQL => $"TOP ({_expression.ToString(CultureInfo.InvariantCulture)}){IsPercentageSQL}";
        public IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
    }
}
