/*
 * Hands out one level's data rows in order, custom-sorted for finance queries, and then optionally
 * cut to a page. Paging runs on the sorted order, so a page always holds consecutive sorted rows.
 * Nothing runs until enumeration, and each enumeration sorts again.
 */
namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.RowRepresentation
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements;
    using Dorlavex.QueryModels;
    using Shared;

    class PagedDataRows : IEnumerable<DataRow>
    {
        readonly StandardQueryResultToTableResultConverterQuery.FinancialStatementDependencies _fsDeps;
        readonly Dictionary<int, string> _customSortOrders;
        readonly QueryXml _queryXml;
        readonly int _level;
        readonly IEnumerable<DataRow> _originalDataRows;
        readonly int _skip;
        readonly int _take;

        /// <summary>
        /// The defaults NoSkip and NoTake leave the sequence uncut.
        /// </summary>
        public PagedDataRows(StandardQueryResultToTableResultConverterQuery.FinancialStatementDependencies fsDeps, Dictionary<int, string> customSortOrders, QueryXml queryXml, int level, IEnumerable<DataRow> originalDataRows, int skip = QueryResultConstants.NoSkip, int take = QueryResultConstants.NoTake)
        {
            _fsDeps = fsDeps;
            _customSortOrders = customSortOrders;
            _queryXml = queryXml;
            _level = level;
            _originalDataRows = originalDataRows;
            _skip = skip;
            _take = take;
        }

        public IEnumerator<DataRow> GetEnumerator()
        {
            var mustProcessRows = _queryXml.IsFinance()
                ? CustomSort.Process(_fsDeps, _customSortOrders, _queryXml, _level, _originalDataRows)
                : _originalDataRows;
            // Skip is applied before Take; for example, skip 20 and take 10 yield sorted positions
            // 21 to 30.
            if (_skip > QueryResultConstants.NoSkip)
            {
                mustProcessRows = mustProcessRows.Skip(_skip);
            }

            // A take at or below NoTake leaves the rest of the sequence unlimited.
            if (_take > QueryResultConstants.NoTake)
            {
                mustProcessRows = mustProcessRows.Take(_take);
            }

            // The returned enumerator is built over deferred LINQ operators, so the sort and
            // paging run as it is advanced.
            return mustProcessRows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
