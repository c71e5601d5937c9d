/*
 * Carries the inputs for converting measure selections into entity ID sets.
 * GenerateRequiredEntitySelectionsForQuerySelections fills it from its own query.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Measures
{
    internal class ConvertMeasureSelectionsToEntitySelectionsQuery : IQuery<EntitySelections>
    {
        /// <summary>
        /// Compared with the summary view's stream ID column in the join conditions that are
        /// rebuilt for each measure identifier.
        /// </summary>
        internal int StreamId { get; set; }

        internal PeriodStartAndEnd PeriodStartAndEnd { get; set; }

        internal QuerySelections QuerySelections { get; set; }

        internal QuotedIdentifier DatabaseName { get; set; }

        internal MetadataLookupHelper MetadataLookupHelper { get; set; }

        /// <summary>
        /// Chooses the summary view. When summary views are avoided, it also selects the period
        /// column that the period range is tested against.
        /// </summary>
        internal int PeriodTypeId { get; set; }

        internal DatabaseMetadata DatabaseMetadata { get; set; }

        internal IQueryFlags QueryFlags { get; set; }
    }
}
