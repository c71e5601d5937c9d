/*
 * Renders a fragment, then the word as padded by spaces, then a second fragment. Used for a CTE,
 * this gives [Sales] as (select ...).
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions
{
    internal class AliasedExpression : IQueryFragment
    {
        /// <summary>
        /// The three constructors limit the right-hand side to a quoted identifier, raw text or a
        /// bracketed expression at compile time.
        /// </summary>
        public AliasedExpression(IQueryFragment name, QuotedIdentifier alias)
        {
            Name = name;
            Expression = alias;
        }

        public AliasedExpression(IQueryFragment name, StringContent content)
        {
            Name = name;
            Expression = content;
        }

        public AliasedExpression(IQueryFragment name, BracketedExpression expression)
        {
            Name = name;
            Expression = expression;
        }

        internal IQueryFragment Expression { get; }
        internal IQueryFragment Name { get; }

        public void Accept(IQueryShardCollector collector)
        {
            Name.Accept(collector);

            new QueryPart("as").Accept(collector);

            Expression.Accept(collector);
        }
    }
}
