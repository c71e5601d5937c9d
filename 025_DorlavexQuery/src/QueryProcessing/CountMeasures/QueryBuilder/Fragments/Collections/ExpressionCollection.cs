/*
 * A FragmentCollection whose delimiter is an empty string instead of the default comma, built
 * either empty or from a sequence of fragments.
 */
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections
{
    internal class ExpressionCollection : FragmentCollection
    {
        internal ExpressionCollection()
            : base(string.Empty)
        {
        }

        internal ExpressionCollection(IEnumerable<IQueryFragment> fragments)
            : base(fragments, string.Empty)
        {
        }
    }
}
