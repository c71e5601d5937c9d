using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models.Project;
using Shared.CQS;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    /// <summary>
    /// <para>
    /// The 'AddAccountMapping' command handler is responsible for adding a mapping for the 'Account' dimension for financial statements.<br />
    /// The underlying command, <see cref="AddMappingCommand" />, contains the logic for determining source column for the account mapping.
    /// </para>
    /// </summary>
    internal class AddAccountMapping : ICommandHandler<AddMappingCommand>
    {
        /// <summary>
        /// Maps the AccountId column as the link field, the only mapping in this step set with
        /// IsLinkField true. Column is the zero-based index in the sync item's SQL columns, or -1
        /// if AccountId is absent.
        /// </summary>
        public void Handle(AddMappingCommand command)
        {
            var sourceColumn = FinanceStatementsUtilities.FindColumnPostionInSyncItem("AccountId", command.ItemContext, command.SyncItemSource, command.SyncItemName);

            var accountDimension = FinanceStatementsUtilities.GetAccountDimension(command.Project);

            var sourceDataType = 1;

            // GlobalId and LinkID come from the Account dimension, so this mapping ties source
            // rows to Account rather than to a new dimension.
            Mapping accountMapping = new Mapping { Column = sourceColumn, IsLinkField = true, IsTransformedColumn = false, DateFormatCode = null, DataItem = command.dataItem, Name = "AccountId", GlobalId = accountDimension.GlobalID, Type = "Dimension", LinkID = accountDimension.ID, SourceDataType = sourceDataType };

            command.dataItem.mappings.Add(accountMapping);
        }
    }
}
