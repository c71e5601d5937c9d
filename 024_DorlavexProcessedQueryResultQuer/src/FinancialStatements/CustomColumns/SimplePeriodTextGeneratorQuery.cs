/*
 * Input for SimplePeriodTextGenerator: the period whose dates are rendered, the metadata listing
 * period types, and the query whose base period decides the type.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements.CustomColumns
{
    internal class SimplePeriodTextGeneratorQuery : IQuery<string>
    {
        internal QueryXml.Period Period { get; set; }
        internal DatabaseMetadata DatabaseMetadata { get; set; }
        internal QueryXml QueryXml { get; set; }
    }
}
