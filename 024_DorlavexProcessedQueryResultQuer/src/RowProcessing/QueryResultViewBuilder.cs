/*
 * Holds a result table with an optional row filter and sort column, and produces the table to use
 * through Build. The setters return the builder so calls can be chained before Build.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.DataViewParameters;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing
{
    internal class QueryResultViewBuilder
    {
        public QueryResultViewBuilder(DataTable queryResultTable)
        {
            QueryResultTable = queryResultTable;
        }

        private DataTable QueryResultTable { get; }

        private IReadOnlyList<string> _filters;

        private string _sortColumn;

        private string StringifiedFilters
        {
            get
            {
                if (_filters != null && _filters.Any())
                {
                    return string.Join("AND", _filters);
                }

                return null;
            }
        }

        /// <summary>
        /// With neither filter nor sort, the same table instance is returned. Otherwise a DataView
        /// applies both, and ToTable copies the matching rows, in sort order, into a new table.
        /// </summary>
        public DataTable Build()
        {
            if (StringifiedFilters == null && _sortColumn == null)
            {
                return QueryResultTable;
            }

            using (var dataView = new DataView(QueryResultTable, StringifiedFilters, _sortColumn, DataViewRowState.CurrentRows))
            {
                return dataView.ToTable();
            }
        }

        public QueryResultViewBuilder SetLevelFilters(IDictionary<int, string> levelFilters)
        {
            // Replaces any filters set earlier.
            _filters = ConstructLevelFilterExpressions.Construct(levelFilters);
            return this;
        }

        public QueryResultViewBuilder SetSortColumn(string sortColumn)
        {
            // Empty text becomes null so that Build can return the table unchanged.
            _sortColumn = string.IsNullOrEmpty(sortColumn) ? null : sortColumn;
            return this;
        }
    }
}
