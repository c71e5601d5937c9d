/*
 * Gathers the selections implied by a restriction and by a query into one QuerySelections object,
 * then turns them into entity selections through the injected handler. The two populate commands
 * write into the same QuerySelections instance, the restriction first and the query selections
 * second. Only after both have run is the object handed to the converter.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.QueryBased;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.RestrictionBased;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations
{
    internal class GetEntitySelectionsForQueryAndRestrictions : IQueryHandler<GetEntitySelectionsForQueryAndRestrictionsQuery, EntitySelections>
    {
        public GetEntitySelectionsForQueryAndRestrictions(IQueryHandler<ConvertQuerySelectionsToEntitySelectionsQuery, EntitySelections> entitySelectionsProvider)
        {
            this.EntitySelectionsRetriever = entitySelectionsProvider;
        }

        /// <summary>
        /// Supplied through the constructor; does the final conversion from query selections to
        /// entity selections.
        /// </summary>
        private IQueryHandler<ConvertQuerySelectionsToEntitySelectionsQuery, EntitySelections> EntitySelectionsRetriever { get; }
        public EntitySelections Handle(GetEntitySelectionsForQueryAndRestrictionsQuery query)
        {
            // Accumulator that both populate commands below receive and fill.
            var querySelections = new QuerySelections();

            new PopulateQuerySelectionsFromRestrictions().Handle(
                new PopulateQuerySelectionsFromRestrictionsCommand
                {
                    QuerySelections = querySelections,
                    Restriction = query.Restriction,
                }
            );

            new PopulateQuerySelectionsFromSelectionsInQuery().Handle(
                new PopulateQuerySelectionsFromSelectionsInQueryCommand
                {
                    Query = query.Query,
                    QuerySelections = querySelections
                }
            );

            // Called last so the converter sees selections from both sources.
            return this.EntitySelectionsRetriever.Handle(
                new ConvertQuerySelectionsToEntitySelectionsQuery
                {
                    QuerySelections = querySelections
                }
            );
        }
    }
}
