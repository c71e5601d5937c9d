using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Models.Project;
using Shared.CQS;

// ReSharper disable InconsistentNaming

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    /// <summary>
    /// <para>
    /// The 'AddCashFlowStream' command handler is responsible for adding the 'Cash Flow' stream to the project.<br />
    /// This stream has aligned measures to a combination of the 'Balance Sheet' and 'Profit and Loss' streams.
    /// </para>
    /// <para>
    /// This command handler will only run when initially building a custom statement (i.e. 'CashFlow' must not exist).
    /// </para>
    /// </summary>
    internal class AddCashFlowStream : ICommandHandler<AddCashFlowStreamCommand>
    {
        public void Handle(AddCashFlowStreamCommand command)
        {
            // Runs only when no stream titled "Cash Flow" exists, so repeat builds leave an
            // existing one untouched.
            if (command.Project.Streams.Any(x => x.Title == "Cash Flow") == false)
            {
                var balanceStreamForReference = command.Project.Streams.FirstOrDefault(x => x.Title == "Balance Sheet");
                // Without a Balance Sheet stream to base it on, no Cash Flow stream is added.
                if (balanceStreamForReference == null)
                {
                    return;
                }

                var newStream = command.Project.Streams.AddAndGetNewStream("Cash Flow", true, false, false, balanceStreamForReference, -1);

                // Without the licence the new stream keeps whatever data items AddAndGetNewStream
                // gave it; with it they are replaced by the combined list.
                if (command.FinancialStatementsLicence)
                {
                    var profitAndLossForReference = command.Project.Streams.FirstOrDefault(x => x.Title == "Profit and Loss");

                    // Data items from Balance Sheet come first, then those from Profit and Loss;
                    // the same objects are shared, not copied.
                    newStream.DataItems = new List<DataItems>();
                    foreach (var dataItem in balanceStreamForReference.DataItems)
                    {
                        newStream.DataItems.Add(dataItem);
                    }
                    if (profitAndLossForReference != null)
                    {
                        foreach (var dataItem in profitAndLossForReference.DataItems)
                        {
                            newStream.DataItems.Add(dataItem);
                        }
                    }
                }
            }
        }
    }
}
