/*
 * Runs a fixed pipeline of table result preparers over the command's result, in list order.
 * Columns are merged first, and ArrangeMergedColumns then works on the merged result.
 */
using Dorlavex.Models;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.QueryResult;
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements
{
    internal class PrepareTableResult : ICommandHandler<PrepareTableResultCommand>
    {
        public void Handle(PrepareTableResultCommand command)
        {
            foreach (ICommandHandler<TableResult> preparer in GetPreparers())
            {
                preparer.Handle(command.Result);
            }
        }

        /// <summary>
        /// Returns new handler instances on each call. The list order is the execution order.
        /// </summary>
        internal IReadOnlyCollection<ICommandHandler<TableResult>> GetPreparers()
        {
            return new List<ICommandHandler<TableResult>>
            {
                new MergeSimilarColumnsTogether(),
                new ArrangeMergedColumns()
            };
        }
    }
}
