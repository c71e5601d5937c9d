/*
 * Adjusts a table result's columns after a query runs, taking one path by query kind. Finance
 * queries are handed entirely to the financial statements version of this handler. Exports give
 * each property column a group named after its level dimension. Leveled queries have similar
 * columns merged and arranged, and their property columns then lose their group. Non-export
 * queries without levels are left as they are.
 */
using System.Linq;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.QueryResult
{
    public class PrepareTableResult : ICommandHandler<PrepareTableResultCommand>
    {
        public void Handle(PrepareTableResultCommand command)
        {
            //if financial set proper column dimension properties
            if (command.Query.IsFinance())
            {
                new FinancialStatements.PrepareTableResult().Handle(command);
                return;
            }

            if (command.IsExport)
            {
                command.Result.Columns.ForEach(col =>
                {
                    if (col.IsProperty)
                    {
                        col.SetGroup(col.GetLevelDimension());
                    }
                });
                return;
            }

            if(command.Query.HasLevels())
            {
                new MergeSimilarColumnsTogether().Handle(command.Result);
                new ArrangeMergedColumns().Handle(command.Result);
                command.Result.Columns.Where(column => column.IsProperty).ToList().ForEach(col => col.SetGroup(null));
            }           
        }
    }
}
