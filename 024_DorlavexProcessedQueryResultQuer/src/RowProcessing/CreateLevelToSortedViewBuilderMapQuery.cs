/*
 * Input for CreateLevelToSortedViewBuilderMap: the result table of each level keyed by level
 * number, plus the query XML, columns and licence flag used to resolve each level's sort column.
 */
using System.Collections.Generic;
using System.Data;
using Dorlavex.Models;
using Shared.CQS;
using Dorlavex.QueryModels;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing
{
    internal class CreateLevelToSortedViewBuilderMapQuery : IQuery<IDictionary<int, QueryResultViewBuilder>>
    {
        public List<TableResult.Column> Columns { get; set; }
        public bool FinancialStatementsLicence { get; set; }
        public IDictionary<int, DataTable> LevelToQueryResultTableMap { get; set; }
        public QueryXml QueryXml { get; set; }
    }
}
