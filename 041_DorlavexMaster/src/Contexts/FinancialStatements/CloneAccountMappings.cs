/*
 * Copies the account-mapping sync items of one database onto its clone. The original database's
 * statements that have a mapping item are gathered into a map from statement name to item ID. The
 * clone's statements are then matched to that map by name, and each match has its item cloned
 * under the clone database's source name, with an item name built from the clone statement's ID.
 * Name is the only link between a statement and its copy here.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FS;
using Dorlavex.FS.Handlers.GetStatementsByDatabaseID;
using Dorlavex.FS.Models;
using Dorlavex.Master.Contexts.Item;
using Shared.CQS;

namespace Dorlavex.Master.Contexts.FinancialStatements
{
    public class CloneAccountMappings : ICommandHandler<CloneAccountMappingsCommand>
    {
        public CloneAccountMappings(IItemContext itemContext, IStatementsService statementsService)
        {
            ItemContext = itemContext;
            StatementsService = statementsService;
        }

        public IItemContext ItemContext { get; }
        public IStatementsService StatementsService { get; }

        public void Handle(CloneAccountMappingsCommand command)
        {
            var syncItemIDForStatementDictionary = GetAllStatementsWithAccountMappings(command);
            var clonedStatements = StatementsService.GetStatementsByDatabaseID.Handle(new GetStatementsByDatabaseIDQuery { DatabaseID = command.ClonedDatabaseID });
            // Clone statements whose name has no mapping item in the original are left out.
            var statementsThatIncludeAccountMappings = clonedStatements.Where(clonedStatement => syncItemIDForStatementDictionary.ContainsKey(clonedStatement.Name));
            
            foreach (var statement in statementsThatIncludeAccountMappings)
            {
                var clonedSourceName  = AccountMappingSyncDetails.GetAccountMappingSyncSourceName(command.ClonedDatabaseID);
                // Example: an original statement named Cash Flow with mapping item 40, and a clone
                // statement Cash Flow with ID 9, clones item 40 as FINANCIAL_STATEMENT_9 in the
                // clone's source.
                var clonedItemName = AccountMappingSyncDetails.GetAccountMappingSyncSourceItemName(statement.ID);

                ItemContext.Clone(syncItemIDForStatementDictionary[statement.Name], clonedSourceName, clonedItemName); 
            }
        }

        private Dictionary<string, int> GetAllStatementsWithAccountMappings(CloneAccountMappingsCommand command)
        {
            var syncItemIDForStatementDictionary = new Dictionary<string, int>();
            var allExistingStatements = StatementsService.GetStatementsByDatabaseID.Handle(new GetStatementsByDatabaseIDQuery { DatabaseID = command.DatabaseID });
            foreach (var statements in allExistingStatements)
            {
                var syncSourceName = AccountMappingSyncDetails.GetAccountMappingSyncSourceName(command.DatabaseID);
                var syncItemName = AccountMappingSyncDetails.GetAccountMappingSyncSourceItemName(statements.ID);
                if (ItemContext.DoesItemForSourceExist(syncSourceName, syncItemName))
                {
                    var syncItemDto = ItemContext.GetBySourceNameAndItemName(syncSourceName, syncItemName);
                    // Dictionary.Add throws ArgumentException if two statements of the original
                    // database share a name and both have a mapping item.
                    syncItemIDForStatementDictionary.Add(statements.Name, syncItemDto.ID);
                }
            }
            return syncItemIDForStatementDictionary;
        }
    }

    public class CloneAccountMappingsCommand
    {
        public int ClonedDatabaseID { get; set; }
        public int DatabaseID { get; set; }
    }
}
