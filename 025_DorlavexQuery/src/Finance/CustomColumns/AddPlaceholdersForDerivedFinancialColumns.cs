/*
 * Rebuilds a query's column list so that each data column is followed by duplicate entries that
 * reserve slots for derived values: one slot for each enabled percentage option and two for
 * variance. Columns are walked group by group, so columns that share a Group end up next to each
 * other, with groups in the order they first appear. Variance slots go right after their column
 * when VarianceWithColumns is set. Otherwise they collect in a per-group queue that is emptied
 * after the group's last column. Only columns that are neither current actual nor forecast get
 * variance slots. The same column object is added several times, and the finished list replaces
 * queryXml.Columns.
 */
using System;
using System.Linq;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.Query.Finance.CustomColumns
{
    public class AddPlaceholdersForDerivedFinancialColumns : ICommandHandler<AddPlaceholdersForDerivedFinancialColumnsCommand>
    {
        public void Handle(AddPlaceholdersForDerivedFinancialColumnsCommand command)
        {
            var queryXml = command.queryXml;
            var existingColumns = queryXml.Columns;
            var newColumnList = new System.Collections.Generic.List<QueryXml.Column>();
            // Example: percentage contribution and variance are on and VarianceWithColumns is off.
            // A group holds A (current actual) and then B (neither current actual nor forecast).
            // The output is A, A, B, B, B, B, and A gets no variance slots.
            foreach (var columnGroups in existingColumns.GroupBy(c => c.Group, (key, list) => new { key, columns = list }).ToList())
            {
                var processedColumns = new System.Collections.Generic.Queue<QueryXml.Column>();
                // The counter starts at 1 and is reset for each group, so it equals count exactly
                // on that group's own last column.
                int iteration = 1;
                int count = columnGroups.columns.Count();

                foreach (var column in columnGroups.columns)
                {
                    newColumnList.Add(column);

                    if (queryXml.View.IncludePercentageContribution)
                    {
                        newColumnList.Add(column);
                    }

                    if (queryXml.View.IncludePercentageRevenue)
                    {
                        newColumnList.Add(column);
                    }

                    if (queryXml.View.IncludeVariance)
                    {
                        if (queryXml.View.VarianceWithColumns)
                        {
                            if (!column.IsCurrentActual && !column.IsForecast)
                            {
                                newColumnList.Add(column);
                                newColumnList.Add(column);
                            }
                        }
                        else
                        {
                            if (!column.IsCurrentActual && !column.IsForecast)
                            {
                                processedColumns.Enqueue(column);
                            }

                            // Otherwise the variance slots come after the group's last column. The
                            // loop empties the queue, giving each queued column two slots.
                            if (iteration == count)
                            {
                                while (processedColumns.Count > 0)
                                {
                                    var item = processedColumns.Dequeue();
                                    newColumnList.Add(item);
                                    newColumnList.Add(item);
                                }
                            }
                        }
                    }
                    iteration++;
                }
            }

            command.queryXml.Columns = newColumnList;
        }
    }

    public class AddPlaceholdersForDerivedFinancialColumnsCommand
    {
        public QueryXml queryXml { get; set; }
    }
}
