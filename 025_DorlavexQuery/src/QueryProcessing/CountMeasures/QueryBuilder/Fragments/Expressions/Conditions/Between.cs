/*
 * Renders value between low and high as a space-delimited collection. The between and and words
 * are raw text items, and each delimiter is padded by QueryPart, so items end up three spaces
 * apart, e.g. [d] between 1 and 5.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions
{
    internal class Between : IQueryFragment
    {
        private const string BETWEEN = "between";

        private const string AND = "and";

        public Between(IQueryFragment whenExpression, IQueryFragment thisExpression, IQueryFragment thatExpression)
        {
            Expression = new FragmentCollection(" ", whenExpression, new StringContent(BETWEEN), thisExpression, new StringContent(AND), thatExpression);
        }

        private FragmentCollection Expression { get; set; }

        public void Accept(IQueryShardCollector collector) => Expression.Accept(collector);
    }
}
