/*
 * Renders try_cast(value as float); the private constructor leaves CastToFloat as the only way to
 * build one. The value, as and the type name are joined by a space delimiter that QueryPart pads.
 * One static as fragment is shared, since StringContent holds only its text.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Functions
{
    internal class TryCast : IQueryFragment
    {
        private static IQueryFragment _asFragment = new StringContent("as");

        private TryCast(IQueryFragment fragment, string datatype)
        {
            var datatypeFragment = new StringContent(datatype);
            Expression = new GenericExpression("try_cast", new BracketedExpression(new FragmentCollection(" ", fragment, _asFragment, datatypeFragment)));
        }

        private IQueryFragment Expression { get; set; }

        public static TryCast CastToFloat(IQueryFragment fragment) => new TryCast(fragment, "float");

        public void Accept(IQueryShardCollector collector) => Expression.Accept(collector);
    }
}
