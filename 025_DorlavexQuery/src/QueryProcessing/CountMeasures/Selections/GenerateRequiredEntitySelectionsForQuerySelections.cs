/*
 * Builds the entity ID sets a query needs, in two passes that share one MetadataLookupHelper over
 * the query's database metadata. The first pass crawls the query's selections into measure
 * selections. ConvertMeasureSelectionsToEntitySelections then resolves these to entity IDs per
 * dimension, using a summary view filtered by stream and period. The second pass has
 * ConstructRequiredPropertySelections derive selections from the query and its restrictions. Those
 * are merged into the measure result, which is returned.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Query.QueryProcessing.CountMeasures.Measures;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.PeriodMode.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Measures;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Shared.CQS;
using Shared.Sql.Connection;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections
{
    internal class GenerateRequiredEntitySelectionsForQuerySelections : IQueryHandler<GenerateRequiredEntitySelectionsForQuerySelectionsQuery, EntitySelections>
    {
        public EntitySelections Handle(GenerateRequiredEntitySelectionsForQuerySelectionsQuery query)
        {
            // A single lookup helper is passed to the ID resolver, the measure converter and the
            // property pass, so every dimension lookup goes through the same metadata.
            var lookupHelper = new MetadataLookupHelper(query.DatabaseMetadata);
            var getMeasureSum = new GetExpressionForSumOfMeasure(new ReplacePeriodBasedPlaceholders(query.PeriodStartAndEnd), query.DatabaseMetadata);
            // The resolver gets the sum expression builder, which is built from the query's period
            // range and metadata.
            var handler = new ConvertMeasureSelectionsToEntitySelections(new MeasureSelectionEntityIDResolver(query.DatabaseName, query.DBConnection, lookupHelper, getMeasureSum), lookupHelper);

            var measureSelections = GetMeasureSelections(query.Query);
            var measureResult = handler.Handle(new ConvertMeasureSelectionsToEntitySelectionsQuery()
            {
                DatabaseName = query.DatabaseName,
                MetadataLookupHelper = lookupHelper,
                PeriodStartAndEnd = query.PeriodStartAndEnd,
                QuerySelections = measureSelections,
                StreamId = query.StreamID,
                PeriodTypeId = query.PeriodTypeID,
                DatabaseMetadata = query.DatabaseMetadata,
                QueryFlags = query.QueryFlags
            });

            var handler2 = new ConstructRequiredPropertySelections(query.DBConnection);
            var propertyResult = handler2.Handle(new ConstructRequiredPropertyCommand()
            {
                Metadata = lookupHelper,
                Query = query.Query,
                Restrictions = query.Restrictions
            });

            // The property results are folded into the measure result rather than a new object, so
            // the returned instance carries both kinds of selection.
            measureResult.AddAllSelections(propertyResult);

            return measureResult;
        }

        /// <summary>
        /// The converter returns nothing. It writes into the fresh QuerySelections passed in, which
        /// is why that instance is created here and returned afterwards.
        /// </summary>
        private static QuerySelections GetMeasureSelections(QueryXml query)
        {
            var querySelections = new QuerySelections();
            var handler = new ConvertQuerySelectionsIntoMeasureSelections();
            handler.Handle(new ConvertQuerySelectionsIntoMeasureSelectionsQuery()
            {
                Query = query,
                QuerySelections = querySelections
            });

            return querySelections;
        }
    }
}
