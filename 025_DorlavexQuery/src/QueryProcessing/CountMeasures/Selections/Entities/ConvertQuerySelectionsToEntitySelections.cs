/*
 * Turns a query's current dimension selections into entity ID sets keyed by dimension ID.
 * SelectionEntityIDResolver resolves each dimension selection to IDs by running SQL. The lookup
 * helper maps the selection's dimension name to a dimension ID, and the IDs are added to one
 * EntitySelections under that ID.
 */
using Dorlavex.Query.Dimensions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities
{
    internal class ConvertQuerySelectionsToEntitySelections
        : IQueryHandler<ConvertQuerySelectionsToEntitySelectionsQuery,
            EntitySelections>
    {
        public ConvertQuerySelectionsToEntitySelections(SelectionEntityIDResolver entityIdResolver,
                                                        MetadataLookupHelper lookupHelper)
        {
            IdResolver = entityIdResolver;
            LookupHelper = lookupHelper;
        }

        SelectionEntityIDResolver IdResolver { get; }
        MetadataLookupHelper LookupHelper { get; }

        public EntitySelections Handle(ConvertQuerySelectionsToEntitySelectionsQuery query)
        {
            var entitySelections = new EntitySelections();
            foreach (var dimensionSelection in query.QuerySelections.GetCurrentDimensionSelections())
            {
                var selectionIds = IdResolver.Handle(new SelectionEntityIDResolverQuery
                {
                    DimensionSelection = dimensionSelection
                });
                // If two selections map to the same dimension ID, AddSelectionsForDimension
                // intersects their sets. The dimension then keeps only the entities that match
                // every selection, for example {1,2} and {2,3} leave {2}.
                entitySelections.AddSelectionsForDimension(LookupHelper.GetDimensionId(
                                                               dimensionSelection.DimensionName), selectionIds);
            }

            return entitySelections;
        }
    }
}
