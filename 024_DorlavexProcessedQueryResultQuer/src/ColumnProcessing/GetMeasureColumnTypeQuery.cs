/*
 * Input for GetMeasureColumnType: the query's own column definition when there is one, and
 * otherwise the raw column whose name gets inspected.
 */
using static Dorlavex.Models.TableResult.MeasureColumn;
using Dorlavex.QueryModels;
using Shared.CQS;
using System.Data;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.ColumnProcessing
{
    internal class GetMeasureColumnTypeQuery : IQuery<MeasureColumnType>
    {
        public QueryXml.Column ColumnFromQuery { get; set; }
        public DataColumn RawColumn { get; set; }
        public QueryXml QueryXml { get; set; }
    }
}
