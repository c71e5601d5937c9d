using System.Collections.Generic;
using Dorlavex.Master.Models.Project;
using Shared.CQS;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    /// <summary>
    /// <para>
    /// The 'ApplyAccountMappings' command handler is responsible for applying the required account mapping work.
    /// There are three steps required:
    ///     - Add Account Mapping (top measured dimension for financial statement streams)
    ///     - Add Top Level Dimension Mapping (top level dimension has the concept of the top level account structure. If defined by the custom statements structure, it's the required column 'Mapping'. Otherwise, it's 'Account').
    ///     - Add Additional Dimensions Mapping (3rd step. Additional dimensions are dimensions that are not the account mapping columns i.e. Account and Mapping).
    /// </para>
    /// </summary>
    internal class ApplyAccountMappings : ICommandHandler<ApplyAccountMappingsCommand>
    {
        /// <summary>
        /// Validation runs first so a duplicated top-level name throws before any data item or
        /// mapping is added.
        /// </summary>
        public void Handle(ApplyAccountMappingsCommand command)
        {
            new ValidateTopLevelDimensionIsNotDuplicated().Handle(new ValidateTopLevelDimensionIsNotDuplicatedCommand { Project = command.Project, Logger = command.Logger, TopLevelDimension = command.TopLevelDimension });

            var syncItem = command.ItemContext.GetBySourceNameAndItemName(command.SyncItemSource, command.SyncItemName);

            DataItems dataItem = new DataItems
            {
                sourceName = command.SyncItemSource,
                name = command.SyncItemName,
                sourceID = syncItem.SourceID,
                id = syncItem.ID,
                transformedColumns = new List<TransformedColumn>(),
                position = FinanceStatementsUtilities.GetNewAccountDataItemPostion(command.Project)
            };

            var accountDimension = FinanceStatementsUtilities.GetAccountDimension(command.Project);

            // The data item is attached to Account before mappings are added, so a later failure
            // leaves it attached with partial mappings.
            accountDimension.DataItems.Add(dataItem);

            new AddAccountMapping().Handle(new AddMappingCommand
            {
                ItemContext = command.ItemContext,
                dataItem = dataItem,
                Project = command.Project,
                SyncItemName = command.SyncItemName,
                SyncItemSource = command.SyncItemSource
            });

            new AddTopLevelDimensionMapping().Handle(new AddMappingCommand
            {
                ItemContext = command.ItemContext,
                dataItem = dataItem,
                Project = command.Project,
                SyncItemName = command.SyncItemName,
                SyncItemSource = command.SyncItemSource,
                TopLevelDimension = command.TopLevelDimension
            });
            
            // Must run after the account and top-level mappings; it alone needs the logger,
            // statement name and database connection.
            new AddAdditionalDimensionMapping().Handle(new AddMappingCommand
            {
                ItemContext = command.ItemContext,
                dataItem = dataItem,
                Project = command.Project,
                SyncItemName = command.SyncItemName,
                SyncItemSource = command.SyncItemSource,
                Logger = command.Logger,
                TopLevelDimension = command.TopLevelDimension,
                StatementName = command.StatementName,
                BuildDatabaseConnection = command.BuildDatabaseConnection
            });
        }
    }
}
