/*
 * A name that the collector writes inside square brackets, e.g. Entity_3 becomes [Entity_3].
 * Equality and hashing follow the wrapped StringContent, so two identifiers with the same
 * case-sensitive text are equal. The CTE name check depends on this.
 */
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments
{
    internal class QuotedIdentifier : IQueryFragment
    {
        internal QuotedIdentifier(string name) => Name = new StringContent(name);
        internal StringContent Name { get; }
        public void Accept(IQueryShardCollector collector) => collector.Visit(this);

        public override bool Equals(object obj)
        {
            return obj is QuotedIdentifier identifier &&
                   EqualityComparer<StringContent>.Default.Equals(Name, identifier.Name);
        }

        public override int GetHashCode()
        {
            return 539060726 + EqualityComparer<StringContent>.Default.GetHashCode(Name);
        }
    }
}
