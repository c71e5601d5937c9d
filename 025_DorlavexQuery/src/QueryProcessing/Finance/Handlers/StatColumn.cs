/*
 * Holds one output column's header, stream ID, date range and matrix criteria for the statistical
 * SQL builder. StreamId is 0 when no stream matched.
 */
using Dorlavex.Database.Metadata;
using static Dorlavex.QueryModels.QueryXml;

namespace Dorlavex.Query.QueryProcessing.Finance.Handlers
{
    internal class StatColumn
    {
        internal string Header { get; set; }
        internal int StreamId { get; set; }
        internal System.DateTime Start { get; set; }
        internal System.DateTime End { get; set; }
        internal Criteria MatrixCriteria { get; set; }     
    }
}
