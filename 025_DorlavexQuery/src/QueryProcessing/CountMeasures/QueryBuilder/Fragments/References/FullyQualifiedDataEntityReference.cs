/*
 * Renders a database and an entity joined by two dots, leaving the middle name part empty, e.g.
 * [Db]..[Entity_3]. The constructor types make both parts quoted identifiers.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References
{
    internal class FullyQualifiedDataEntityReference : IQueryFragment
    {
        public FullyQualifiedDataEntityReference(QuotedIdentifier databaseReference, QuotedIdentifier dataEntityReference)
        {
            DatabaseReference = databaseReference;
            DataEntityReference = dataEntityReference;
        }

        internal IQueryFragment DatabaseReference { get; }
        internal IQueryFragment DataEntityReference { get; }
        public void Accept(IQueryShardCollector collector) => collector.Visit(this);
    }
}
