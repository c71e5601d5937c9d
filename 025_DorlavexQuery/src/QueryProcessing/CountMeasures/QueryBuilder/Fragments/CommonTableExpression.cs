/*
 * Models one named common table expression that renders as [name] as (inner query), whose identity
 * is its quoted name alone. Equality and hashing both use only Name, so two instances with the
 * same text compare equal whatever their inner queries are. CommonTableExpressions relies on this
 * to refuse duplicate names.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References;
using System;
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments
{
    internal class CommonTableExpression : IQueryFragment
    {
        public CommonTableExpression(string name)
        {
            Name = new QuotedIdentifier(name);
        }

        internal QuotedIdentifier Name { get; }
        private IQueryFragment Expression { get; set; }

        public void Accept(IQueryShardCollector collector)
        {
            // WithExpression must have been called first, because the bracket visit calls Accept
            // on the stored fragment.
            new AliasedExpression(Name, new BracketedExpression(Expression)).Accept(collector);
        }

        public override bool Equals(object obj)
        {
            return obj is CommonTableExpression expression &&
                   EqualityComparer<QuotedIdentifier>.Default.Equals(Name, expression.Name);
        }

        public override int GetHashCode()
        {
            return 539060726 + EqualityComparer<QuotedIdentifier>.Default.GetHashCode(Name);
        }

        public CommonTableExpression WithExpression(IQueryFragment selectFragment)
        {
            Expression = selectFragment;
            return this;
        }
    }
}
