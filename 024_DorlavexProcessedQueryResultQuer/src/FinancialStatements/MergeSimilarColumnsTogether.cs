/*
 * Merges property columns in a table result. All code columns form one group, and the remaining
 * property columns are grouped by name. Within each group, every column after the first is merged
 * with the first, so the first column is the anchor.
 */
using Dorlavex.Models;
using static Dorlavex.Models.TableResult;
using Shared.CQS;
using Shared.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements
{
    internal class MergeSimilarColumnsTogether : ICommandHandler<TableResult>
    {
        public void Handle(TableResult tableResult)
        {
            IEnumerable<PropertyColumn> codeColumns = tableResult.PropertyColumns.Where(column => column.IsCode);
            MergeColumns(codeColumns);
            IEnumerable<IGrouping<string, PropertyColumn>> propertyColumnsWithSameName =
                tableResult.PropertyColumns.Where(column => !column.IsCode).GroupBy(x => x.Name);
            foreach (IGrouping<string, PropertyColumn> columnGroup in propertyColumnsWithSameName)
            {
                MergeColumns(columnGroup);
            }
        }

        private void MergeColumns(IEnumerable<Column> columns)
        {
            // An empty group returns early, and a group of one merges nothing. The lazy Where is
            // enumerated again by First and Skip.
            if (columns.Count() == 0)
            {
                return;
            }
            Column leftColumn = columns.First();
            foreach (Column rightColumn in columns.Skip(1))
            {
                // The call is made on the right column with the left column as argument; what
                // changes is decided inside MergeWithColumn.
                rightColumn.MergeWithColumn(leftColumn);
            }
        }
    }
}
