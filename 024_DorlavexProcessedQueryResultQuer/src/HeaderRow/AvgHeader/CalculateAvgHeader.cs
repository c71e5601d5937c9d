/*
 * Appends one header row of per-column averages to the command's HeaderRows. HeaderRowHelper
 * builds it with the Average total option and the NONE header row type.
 */
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.HeaderRow.AvgHeader
{
    using RowHeaderTypes = ResultModels.StandardResult.HeaderRowType;

    public class CalculateAvgHeader : ICommandHandler<HeaderRowCommand>
    {
        public void Handle(HeaderRowCommand command)
        {
            var newRow = HeaderRowHelper.GenerateHeaderRow(RowHeaderTypes.NONE, command, ColumnTotalOption.Average);
            command.HeaderRows.Add(newRow);
        }
    }
}
