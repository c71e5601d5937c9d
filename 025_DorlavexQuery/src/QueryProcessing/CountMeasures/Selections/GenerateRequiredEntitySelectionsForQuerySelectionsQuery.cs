/*
 * Carries the inputs for GenerateRequiredEntitySelectionsForQuerySelections: metadata, period
 * range, the parsed query, connection, stream and period type, database name, normalized
 * restrictions and flags. The handler copies most of them into the measure conversion query.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Shared.CQS;
using Shared.Sql.Connection;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections
{
    internal class GenerateRequiredEntitySelectionsForQuerySelectionsQuery : IQuery<EntitySelections>
    {
        //This is just an easy place to push some required
        //stuff into this class and share it across the
        //sub classes
        internal DatabaseMetadata DatabaseMetadata { get; set; }

        internal PeriodStartAndEnd PeriodStartAndEnd { get; set; }

        internal QueryXml Query { get; set; }

        internal IWrappedDBConnection DBConnection { get; set; }

        internal int StreamID { get; set; }

        internal int PeriodTypeID { get; set; }

        internal QuotedIdentifier DatabaseName { get; set; }

        /// <summary>
        /// Only the property pass reads this value; the measure conversion never receives the
        /// restrictions.
        /// </summary>
        internal NormalizedRestriction Restrictions { get; set; }

        internal IQueryFlags QueryFlags { get; set; }
    }
}
