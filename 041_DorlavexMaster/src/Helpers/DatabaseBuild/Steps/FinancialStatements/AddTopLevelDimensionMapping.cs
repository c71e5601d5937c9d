using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models.Project;
using Shared.CQS;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    /// <summary>
    /// <para>
    /// The 'AddTopLevelDimensionMapping' command handler is responsible for adding a mapping for the top level dimension.
    /// The underlying command, <see cref="AddMappingCommand" />, contains the logic for determining the top level dimension name and source column.
    /// The top level dimension can either be from a custom statement mapping table or the 'Mapping' column in the source.
    /// </para>
    /// </summary>
    internal class AddTopLevelDimensionMapping : ICommandHandler<AddMappingCommand>
    {
        /// <summary>
        /// Maps the "Mapping" source column to the dimension named by TopLevelDimension.
        /// GetDimension throws unless exactly one dimension has that title, ignoring case.
        /// </summary>
        public void Handle(AddMappingCommand command)
        {
            var sourceColumn = FinanceStatementsUtilities.FindColumnPostionInSyncItem("Mapping", command.ItemContext, command.SyncItemSource, command.SyncItemName);

            var topLevelDimension = FinanceStatementsUtilities.GetDimension(command.TopLevelDimension, command.Project.Dimensions);
            
            var sourceDataType = 1;

            // Not a link field; only the AccountId mapping links rows.
            Mapping mapping = new Mapping { Column = sourceColumn, IsLinkField = false, DateFormatCode = null, IsTransformedColumn = false, DataItem = command.dataItem, Name = "Mapping", GlobalId = topLevelDimension.GlobalID, Type = "Dimension", LinkID = topLevelDimension.ID, SourceDataType = sourceDataType };
            
            command.dataItem.mappings.Add(mapping);
        }
    }
}
