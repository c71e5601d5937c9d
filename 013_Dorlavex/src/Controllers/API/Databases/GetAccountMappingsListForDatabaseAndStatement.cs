/*
 * Builds the account mapping table for one statement of one database. SQL chosen by statement type
 * reads the account list into a DataTable. Helpers then add the mapping column from the
 * statement's sync item and update mappings from the top-level dimension. They also remove
 * properties against the database metadata and load the table into the sync item. Finally the sync
 * item is read back as a table result, leaving out dimensions of other statements. All steps share
 * that one DataTable, and they share the sync item ID and names returned by the existence check.
 */
using Dorlavex.Cache;
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Handlers.GetStatementByID;
using Dorlavex.FS.Handlers.GetStatementsByDatabaseID;
using Dorlavex.FS.Handlers.UpdateMappingsFromTopLevelDimension;
using Dorlavex.FS.Queries;
using Dorlavex.Identity;
using Dorlavex.Master;
using Dorlavex.Master.Contexts.FinancialStatements;
using Dorlavex.Master.Helpers.CustomAction;
using Dorlavex.Master.Models;
using Dorlavex.Models;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Sync.Entities;
using Shared.CQS;
using Shared.Sql.Connection;
using System;
using System.Data;
using System.Data.SqlClient;
using Dorlavex.FS;

namespace Dorlavex.Controllers.API.Databases
{
    public class GetAccountMappingsListForDatabaseAndStatement :
        IQueryHandler<GetAccountMappingsListForDatabaseAndStatementQuery, GetAccountMappingsListForDatabaseAndStatementResponse>
    {
        public GetAccountMappingsListForDatabaseAndStatementResponse Handle(GetAccountMappingsListForDatabaseAndStatementQuery query)
        {
            // DatabaseID and StatementID are read through Value, so the query must carry both. The
            // database name then keys the metadata cache and the connection string.
            var database = query.Master.DatabaseRepository.GetByID(query.DatabaseID.Value);
            var databaseMetadata = query.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name);
            var statement = query.StatementsService.GetStatementByID
                .Handle(new GetStatementByIDQuery(query.StatementID.Value));
            // The property to map depends on the statement's top-level dimension and the database
            // metadata. It is used later by the mapping update.
            var propertyToMap = new GetPropertyToMapHandler()
                .Handle(new GetPropertyToMapQuery
                {
                    TopLevelDimension = statement.TopLevelDimension,
                    DatabaseMetadata = databaseMetadata
                });

            // The SQL is built before any connection opens, so an unsupported statement type
            // throws before the database is touched.
            var querySql = GetQuerySQL(query, databaseMetadata);

            DataTable dataTable;

            // The connection is disposed as soon as the table is filled. Every later step works on
            // the in-memory DataTable.
            using (var sqlConnection = new WrappedSqlConnection(new SqlConnection(query.Master.Databases.GetConnectionString(database.Name))))
            {
                dataTable = sqlConnection.DataTable(querySql);
            }

            var syncItemExistsQuery = new AccountMappingSyncItemExistsQuery
            {
                DatabaseID = query.DatabaseID,
                StatementID = query.StatementID,
                ItemContext = query.Master.Items,
                SourceContext = query.Master.Sources
            };
            // The check yields the item ID, the source and item names, and whether the item was
            // created. Later steps and the response reuse these.
            var syncResult = new AccountMappingSyncItemExists().Handle(syncItemExistsQuery);

            var addMappingCommand = new AddMappingColumnCommand
            {
                DataTable = dataTable,
                ItemContext = query.Master.Items,
                ItemID = syncResult.ItemID
            };
            // The mapping column is added, using the sync item's ID, before the mapping update
            // runs on the same table.
            new AddMappingColumnToDataTable().Handle(addMappingCommand);
            
            var handler = new UpdateMappingsFromTopLevelDimension();
            var command = new UpdateMappingsFromTopLevelDimensionCommand
            {
                PropertyToMap = propertyToMap,
                DataTable = dataTable,
                WasSyncItemCreated = syncResult.WasItemCreated
            };
            // The update works on the same DataTable and also receives whether the sync item was
            // just created.
            handler.Handle(command);

            var rnpHandler = new RemoveNonExistentProperties(query.Master.Items);
            var rnpCommand = new RemoveNonExistentPropertiesCommand
            {
                DatabaseMetadata = databaseMetadata,
                SyncSourceName = syncResult.SourceName,
                SyncItemName = syncResult.ItemName
            };
            // Uses the sync source and item names from the existence check together with the
            // database metadata.
            rnpHandler.Handle(rnpCommand);

            // SyncAPI is open only around the load. It is disposed before the item is read back
            // further down.
            using (var sync = new SyncAPI(query.Master, true, true))
            {
                
                var handlerCommand = new LoadAccountMappingsDataTableIntoSyncItemCommand
                {
                    DataTable = dataTable,
                    SyncSourceName = syncResult.SourceName,
                    SyncItemName = syncResult.ItemName,
                    Sync = sync
                };
                var loadAccountMappingsDataTableIntoSyncItemHandler = new LoadAccountMappingsDataTableIntoSyncItem();
                loadAccountMappingsDataTableIntoSyncItemHandler.Handle(handlerCommand);
            }
            

            // Dimensions of the database's other statements are gathered so the read-back can
            // exclude them. The current statement's name comes from another lookup by ID.
            var dimensionsThatAreNotForTheCurrentCustomStatement = new GetAllDimensionsThatAreNotForTheCurrentStatement()
                .Handle(new GetAllDimensionsThatAreNotForTheCurrentStatementQuery
                {
                    CurrentStatementID = query.StatementID,
                    CurrentStatementName = query.StatementsService.GetStatementByID
                        .Handle(new GetStatementByIDQuery(query.StatementID.Value)).Name,
                    DatabaseMetadata = databaseMetadata,
                    Statements = query.StatementsService.GetStatementsByDatabaseID
                        .Handle(new GetStatementsByDatabaseIDQuery()
                        {
                            DatabaseID = query.DatabaseID.Value
                        })
                });
            
            var tableResult = new ReadAccountsFromSyncItemAsTableResult(query.Master.Items)
                .Handle(new ReadAccountsFromSyncItemAsTableResultQuery
                {
                    ItemID = syncResult.ItemID,
                    IrrelevantDimensions = dimensionsThatAreNotForTheCurrentCustomStatement
                });

            // WasSyncItemCreated is returned so the caller knows whether this call created the
            // sync item.
            return new GetAccountMappingsListForDatabaseAndStatementResponse
            {
                TableResult = tableResult,
                WasSyncItemCreated = syncResult.WasItemCreated
            };
        }

        /// <summary>
        /// Picks the accounts SQL by an exact, case-sensitive match on the statement type. For
        /// example, "Cash Flow" uses IsCashFlowStream. "cash flow" or any other text throws
        /// NotSupportedException with the localized message.
        /// </summary>
        private static string GetQuerySQL(GetAccountMappingsListForDatabaseAndStatementQuery query, DatabaseMetadata databaseMetadata)
        {
            var statement =
                query.StatementsService.GetStatementByID.Handle(new GetStatementByIDQuery(query.StatementID.Value));

            switch (statement.Type)
            {
                case "Profit and Loss":
                    return DimensionEntities.GetAccountsListSql(databaseMetadata, DimensionEntities.IsProfitAndLossStream);
                case "Balance Sheet":
                    return DimensionEntities.GetAccountsListSql(databaseMetadata, DimensionEntities.IsBalanceSheetStream);
                case "Cash Flow":
                    return DimensionEntities.GetAccountsListSql(databaseMetadata, DimensionEntities.IsCashFlowStream);
                default:
                    throw new NotSupportedException(Language.UnsupportedStatementType);
            }
        }
    }

    /// <summary>
    /// Inputs for the handler. Master, Cache and StatementsService supply every repository and
    /// service it calls.
    /// </summary>
    public class GetAccountMappingsListForDatabaseAndStatementQuery : IQuery<GetAccountMappingsListForDatabaseAndStatementResponse>
    {
        public Dorlavex.Cache.Cache Cache { get; set; }

        public DatabaseId DatabaseID { get; set; }

        public MasterContext Master { get; set; }

        public StatementId StatementID { get; set; }

        public StatementsService StatementsService { get; set; }
    }

    public class GetAccountMappingsListForDatabaseAndStatementResponse
    {
        public TableResult TableResult { get; set; }

        public bool WasSyncItemCreated { get; set; }
    }
}
