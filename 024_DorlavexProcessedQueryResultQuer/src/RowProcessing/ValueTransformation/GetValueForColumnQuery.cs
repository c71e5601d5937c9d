/*
 * Input to GetValueForColumn: the column, the query that decides whether the finance infinity
 * check runs, and the raw cell value.
 */
namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueTransformation
{
    using Dorlavex.Models.ProcessedQueryResult;
    using Dorlavex.QueryModels;
    using Shared.CQS;

    internal class GetValueForColumnQuery : IQuery<ValueForColumn>
    {
        public IColumn Column { get; set; }

        public QueryXml Query { get; set; }

        public object Value { get; set; }
    }
}
