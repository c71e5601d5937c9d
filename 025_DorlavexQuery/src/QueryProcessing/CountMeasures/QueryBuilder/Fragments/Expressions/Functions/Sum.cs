/*
 * Renders sum around a bracketed fragment, e.g. sum ([t].[Scalar_5]). The three constructors
 * produce identical output and differ only in the parameter type they accept, so column
 * references, quoted identifiers and other fragments all fit.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Functions
{
    internal class Sum : IQueryFragment
    {
        public Sum(ColumnReference columnReference)
        {
            Expression = new GenericExpression("sum", new BracketedExpression(columnReference));
        }

        public Sum(IQueryFragment expression)
        {
            Expression = new GenericExpression("sum", new BracketedExpression(expression));
        }

        public Sum(QuotedIdentifier identifier)
        {
            Expression = new GenericExpression("sum", new BracketedExpression(identifier));
        }

        private IQueryFragment Expression { get; }

        public void Accept(IQueryShardCollector collector) => Expression.Accept(collector);
    }
}
