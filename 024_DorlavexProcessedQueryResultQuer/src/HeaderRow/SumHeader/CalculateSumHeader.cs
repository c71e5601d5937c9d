/*
 * Appends one header row of per-column sums to the command's HeaderRows. HeaderRowHelper builds it
 * with the Sum total option and the SUM header row type.
 */
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.HeaderRow.SumHeader
{
    using RowHeaderTypes = ResultModels.StandardResult.HeaderRowType;

    public class CalculateSumHeader : ICommandHandler<HeaderRowCommand>
    {
        public void Handle(HeaderRowCommand command)
        {
            var newRow = HeaderRowHelper.GenerateHeaderRow(RowHeaderTypes.SUM, command, ColumnTotalOption.Sum);
            command.HeaderRows.Add(newRow);
        }
    }
}
