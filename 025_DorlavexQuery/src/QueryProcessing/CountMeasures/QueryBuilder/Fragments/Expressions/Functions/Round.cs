/*
 * Renders round(expression, places): both items share one bracketed collection behind the round
 * keyword, with the place count written as plain integer text.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Functions
{
    internal class Round : IQueryFragment
    {
        public Round(IQueryFragment expressionToRound, int roundToNumber)
        {
            var expression = new FragmentCollection();
            expression.Append(expressionToRound);
            expression.Append(new StringContent(roundToNumber));

            Expression = new GenericExpression("round", new BracketedExpression(expression));
        }

        private IQueryFragment Expression { get; }

        /// <summary>
        /// Fixes the place count at 6, so the output is round(x, 6) and six decimal digits are
        /// kept.
        /// </summary>
        public static Round WithMaximumPrecision(IQueryFragment expressionToRound) => new Round(expressionToRound, 6);

        public void Accept(IQueryShardCollector collector) => Expression.Accept(collector);
    }
}
