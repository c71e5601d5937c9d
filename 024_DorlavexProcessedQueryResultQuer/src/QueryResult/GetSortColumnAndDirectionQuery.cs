/*
 * Immutable input for GetSortColumnAndDirection: the query, the result's columns, the 1-based
 * level being sorted and whether the financial statements licence is held.
 */
using System.Collections.Generic;
using static Dorlavex.Models.TableResult;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.QueryResult
{
    internal class GetSortColumnAndDirectionQuery : IQuery<string>
    {
        public GetSortColumnAndDirectionQuery(QueryXml query, List<Column> columns, int currentLevel, bool financialStatementsLicence)
        {
            Query = query;
            Columns = columns;
            CurrentLevel = currentLevel;
            FinancialStatementsLicence = financialStatementsLicence;
        }

        public List<Column> Columns { get; }
        /// <summary>
        /// Level 1 is special: a finance query that is not a trial balance is not sortable there.
        /// </summary>
        public int CurrentLevel { get; }
        public bool FinancialStatementsLicence { get; }
        public QueryXml Query { get; }
    }
}
