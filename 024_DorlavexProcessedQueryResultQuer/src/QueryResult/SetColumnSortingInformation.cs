/*
 * Records on a table result which column it is sorted by and in which direction. Finance queries
 * without the licence get no sort column, and company queries are left unchanged. Otherwise the
 * view's stored index is used when it lies within the column list; if not, the first visible
 * column is used, sorted descending.
 */
using System.Linq;
using Dorlavex.Models;
using static Dorlavex.Models.TableResult;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.QueryResult
{
    public class SetColumnSortingInformation : ICommandHandler<PrepareTableResultCommand>
    {
        public void Handle(PrepareTableResultCommand command)
        {
            TableResult result = command.Result;
            QueryXml query = command.Query;

            if (query.IsFinance() && !command.FinancialStatementsLicence)
            {
                result.SortColumn = null;
                return;
            }

            SetColumnSort(query, result);
        }

        private Column GetSortColumn(System.Collections.Generic.List<Column> resultColumns, int sortColumnIndex)
        {
            var sortColumn = resultColumns[sortColumnIndex];
            if (sortColumn.MergedWith == null)
            {
                return sortColumn;
            }

            // A merged column is swapped for the unmerged column with the same name, so the sort
            // ID names the column that remains after merging.
            return resultColumns.First(resultColumn => resultColumn.Name == sortColumn.Name && resultColumn.MergedWith == null);
        }

        private void SetColumnSort(QueryXml query, TableResult result)
        {
            if (!query.IsCompany() && query.View.SortColumn < result.Columns.Count)
            {
                result.SortColumn = GetSortColumn(result.Columns, query.View.SortColumn).ID;
                result.SortDescending = query.View.SortDescending;
            }
            else if (!query.IsCompany())
            {
                result.SortDescending = true;
                result.SortColumn = result.Columns.FirstOrDefault(c => !c.IsHidden).ID;
            }
        }
    }
}
