/*
 * Bundles the inputs for building a count-measure query: the current date, database metadata, the
 * query and its period, the normalized restriction, the measure formatting provider and the query
 * flags.
 */
using System;
using Dorlavex.Database.Metadata;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Shared;
using Dorlavex.Query.MeasureFormatting;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations
{
    internal class QueryBuilderQuery
    {
        public DateTime CurrentDate { get; set; }
        public DatabaseMetadata DatabaseMetadata { get; set; }
        public QueryXml Query { get; set; }
        public IDefinedPeriod QueryPeriod { get; set; }
        public NormalizedRestriction Restriction { get; set; }
        public MeasureFormattingProvider MeasureFormattingProvider { get; set; }
        public IQueryFlags QueryFlags { get; set; }
    }
}
