using System.Collections.Generic;
using System.Linq;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using DorlavexCube = Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.DorlavexCube;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Measures.CountMeasures;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Measures
{
    /// <summary>
    /// Resolves each grouped measure selection to the set of entity ids that satisfy it, keyed by
    /// the measure's dimension.
    /// </summary>
    internal class ConvertMeasureSelectionsToEntitySelections : IQueryHandler<ConvertMeasureSelectionsToEntitySelectionsQuery, EntitySelections>
    {
        public ConvertMeasureSelectionsToEntitySelections(MeasureSelectionEntityIDResolver idResolver, MetadataLookupHelper lookupHelper)
        {
            LookupHelper = lookupHelper;
            IdResolver = idResolver;
        }

        private MeasureSelectionEntityIDResolver IdResolver { get; }

        private MetadataLookupHelper LookupHelper { get; }

        public EntitySelections Handle(ConvertMeasureSelectionsToEntitySelectionsQuery query)
        {
            Dictionary<MeasureSelectionIdentifier, List<MeasureSelection>> measureSelections = query.QuerySelections.GetCurrentMeasureSelections();
            var dimensionKeyedEntities = new EntitySelections();

            foreach (MeasureSelectionIdentifier identifier in measureSelections.Keys)
            {
                // A fresh list is built for each identifier, because the join condition added
                // below is specific to that dimension and must not carry over.
                var requiredJoinWheres = GetRequiredWheres(query);

                List<MeasureSelection> selections = measureSelections[identifier];

                int dimensionID = LookupHelper.GetDimensionId(identifier.MeasureDimension);

                var summaryViewDimensions = new List<string>()
                {
                    identifier.MeasureDimension
                };

                // Count measures also need the counted dimension in the summary view, so the view
                // chosen covers both dimensions.
                if (identifier.MeasureType == MeasureType.CountMeasure)
                {
                    summaryViewDimensions.Add(identifier.MeasureName);
                }

                string summaryViewName = new DetermineSummaryViewName().Handle(new DetermineSummaryViewNameQuery()
                {
                    DatabaseMetadata = query.DatabaseMetadata,
                    QueryPeriodTypeId = query.PeriodTypeId,
                    RequiredDimensions = summaryViewDimensions
                });

                // Joins the summary view to the dimension's entity table so ids can be read from
                // the entity rows.
                requiredJoinWheres.Append(new Equals(DorlavexCube.SummaryView.Columns.ForDimensionId(dimensionID),
                    new ColumnReference(DorlavexCube.EntityTable.ForDimensionId(dimensionID), "ID")));

                ISet<int> selectedIDs = IdResolver.Handle(new MeasureSelectionEntityIDResolverQuery()
                {
                    MeasureSelectionIdentifier = identifier,
                    Selections = selections,
                    RequiredJoinStatements = requiredJoinWheres,
                    SummaryView = query.QueryFlags.ShouldAvoidSummaryViews
                        ? BuilderHelpers.GetQuantaAll(query.DatabaseName)
                        : new FullyQualifiedDataEntityReference(query.DatabaseName, new QuotedIdentifier(summaryViewName))
                });

                // If two identifiers share a dimension, their ids go to the same dimension entry.
                // How they combine is decided by EntitySelections.
                dimensionKeyedEntities.AddSelectionsForDimension(LookupHelper.GetDimensionId(identifier.MeasureDimension), selectedIDs);
            }

            return dimensionKeyedEntities;
        }

        /// <summary>
        /// Conditions shared by every measure lookup: the stream, and the period column between the
        /// start and end ids.
        /// </summary>
        private AndConditionList GetRequiredWheres(ConvertMeasureSelectionsToEntitySelectionsQuery query)
        {
            var joinWheres = new AndConditionList();

            joinWheres
                .Append(new Equals(DorlavexCube.SummaryView.Columns.QuotedStreamId, new StringContent(query.StreamId)))
                /*
                 * This copious amount of information below is me documenting the current Query XML behavior with regards to how some selections get applied.
                 * When the API generates query xml, it literally just puts the ids from the period hierarchy into the key attribute in the selections list.
                 * Which means that if you're in BP, so those selections have some index 1..N where N is the number of months in the year, the logic
                 * we have for resolving those request selections to "PeriodIndexStart" and "PeriodIndexEnd" will fail with perfect inaccuracy because
                 * none of the selections will look like the rules we are applying to those selections.
                 *
                 * Now, this doesn't matter because we check selections by period explicitly, but it feels like kind of a teachable
                 * moment more than anything for why the ability to adjust selections for the request will be invaluable since I'm
                 * certain most of the query requests coming in are malformed/aren't the optimal flow for the server, but because
                 * they are what they are they are also all we have to work with sometimes until you get the team super buy in.
                 *
                 * TLDR: When filtering against actual period counts, you need the ids from the period hierarchy
                 */
                .Append(new In(query.QueryFlags.ShouldAvoidSummaryViews ? DorlavexCube.SummaryView.Columns.QuotedPeriodColumn(query.PeriodTypeId) : DorlavexCube.SummaryView.Columns.QuotedPeriodIndex,
                    query.PeriodStartAndEnd.Start.Id, query.PeriodStartAndEnd.End.Id));

            return joinWheres;
        }
    }
}
