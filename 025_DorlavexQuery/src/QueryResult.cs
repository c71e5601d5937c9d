/*
 * A serializable container for one query's output. It holds the main table, the total, average,
 * Pareto and market tables, per-column formatting and descriptions, sort state, summaries, and
 * engine and SQL timings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dorlavex.Query.InternalResult;
using Dorlavex.QueryModels;
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

namespace Dorlavex.Query
{
    [Serializable]
    public class QueryResult : IQueryResult
    {
        /// <summary>
        /// Summaries starts as an empty collection, so it is never null unless a caller sets it so.
        /// </summary>
        public QueryResult()
        {
            Summaries = new SummaryResultsCollection();
        }

        public DataTable Average { get; set; }

        /// <summary>
        /// Derived from Main, so reading it before Main is assigned throws NullReferenceException.
        /// </summary>
        public int ColumnCount => Main.Columns.Count;

        public List<string> Formatting { get; set; }

        public List<ColumnDescription> ColumnDescriptions { get; set; }

        public int SortedColumnIndex { get; set; }

        public DataTable Main { get; set; }

        public DataTable Market { get; set; }

        public DataTable Pareto { get; set; }

        public int RowCount { get; set; }

        public SummaryResultsCollection Summaries { get; set; }

        public DataTable Total { get; set; }

        public long QeDuration { get; set; }
        public long SqlDuration { get; set; }
    }
}
