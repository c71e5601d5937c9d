/*
 * Serves the list of account mappings for one financial statement and saves edits to it. GetAll
 * resolves the database and statement IDs, checks read access and the financial-statements
 * licence, and rejects some statements. It then refuses with a 400 if the shared-code check over
 * the balance-sheet and profit-and-loss account codes returns anything, and only otherwise fetches
 * the mapping table. Update also needs custom-statement management rights. It validates dimension
 * names, renames and then drops columns on the statement's sync item, writes the mapping table
 * through SyncAPI, and finally adjusts custom sort orders. Both actions end by sending a telemetry
 * metric inside a catch-all block, so a metric failure never fails the request.
 */
using Autofac;
using Dorlavex.Cache;
using Dorlavex.Cloud.HealthCheck;
using Dorlavex.Controllers.API.Databases.FSCustomStatements;
using Dorlavex.Controllers.API.Serialisation;
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Handlers.GetCustomSortOrderByStatementID;
using Dorlavex.FS.Handlers.GetStatementByID;
using Dorlavex.FS.Handlers.GetStatementsByDatabaseID;
using Dorlavex.FS.Handlers.UpdateCustomSortOrder;
using Dorlavex.FS.Handlers.UpdateCustomSortOrderByStatementDimension;
using Dorlavex.FS.Handlers.UpdateMappingsFromTopLevelDimension;
using Dorlavex.FS.Queries;
using Dorlavex.Identity;
using Dorlavex.Master;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.FinancialStatements;
using Dorlavex.Master.Helpers.CustomAction;
using Dorlavex.Master.Repositories;
using Dorlavex.Models.Hangfire.HealthCheckComponents.Requests;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.SharedModels.CustomActions;
using Shared.CQS;
using Shared.Exceptions;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Sql.Connection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Web.Http;
using System.ComponentModel;

namespace Dorlavex.Controllers.API.Databases
{
    /// <summary>
    /// Every action in this controller binds databaseID and statementID from this path, so both are
    /// always present in the route.
    /// </summary>
    [RoutePrefix("api/databases/{databaseID}/statements/{statementID}/accounts")]
    public class DatabasesAccountsController : BaseApiController
    {
        private IApplicationErrorLogger Logger { get; }
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }
        private ILicenceSettingContext LicenceSettings { get; }
        private ISystemSettingRepository SystemSettings { get; }
        private IDatabaseRepository DatabaseRepository { get; }

        /// <summary>
        /// The dependencies are injected once and only read afterwards; the logger is used only
        /// when GetAll refuses a request over shared account codes.
        /// </summary>
        public DatabasesAccountsController(IDatabaseAuthoriser databaseAuthoriser, ILicenceSettingContext licenceSettings, ISystemSettingRepository systemSettings, IApplicationErrorLogger logger, IDatabaseRepository databaseRepository)
        {
            this.DatabaseAuthoriser = databaseAuthoriser;
            this.LicenceSettings = licenceSettings;
            this.SystemSettings = systemSettings;
            this.Logger = logger;
            this.DatabaseRepository = databaseRepository;
        }

        /// <summary>
        /// Get all accounts for a Financial Statement.
        /// This account list is used when mapping new accounts to statements.
        /// </summary>
        [HttpGet]
        [Route]
        [Description("Get all accounts for a Financial Statement")]
        public IHttpActionResult GetAll(Identifier<DatabaseId, DatabaseGuid> databaseID, Identifier<StatementId, StatementGuid> statementID)
        {
            // Both route identifiers are resolved to the DatabaseId/StatementId values that the
            // later lookups, handlers and metric all use.
            var databaseIdentifier = LookupDatabaseOrdinalId(databaseID);
            var statementIdentifier = LookupStatementOrdinalId(statementID);

            // Authorisation runs before the statement is loaded, so a caller without read access
            // or licence is refused before Validate touches the statement.
            Authorise(databaseIdentifier);
            Validate(statementID);

            //Custom Statements - Do not allow the ability to move accounts to different type of statements.
            //Balance Sheet accounts cannot go on the Profit and Loss statements, and likewise.
            var databaseSharedAccountCodes = DatabaseSharedAccountCodes(databaseIdentifier);

            // Any returned code blocks the whole list rather than only the affected accounts.
            if (databaseSharedAccountCodes.Any())
            {
                // The codes are sorted before joining, so the message is stable; e.g. codes "4000"
                // and "1000" give "1000, 4000".
                var accountCodes = string.Join(", ", databaseSharedAccountCodes.OrderBy(s => s));
                var message = $"{Language.AccountsAcrossStatements} {Language.AccountCodes}: {accountCodes}.";

                // The exception is only logged, never thrown; the caller gets the same message as
                // a 400 body.
                Logger.LogException(new Exception(message), "EXCEPTION", null, null);
                return BadRequest(message);
            }

            // Besides the table, the response carries WasSyncItemCreated, which is passed on to
            // the metric below.
            var response = new GetAccountMappingsListForDatabaseAndStatement().Handle(new GetAccountMappingsListForDatabaseAndStatementQuery()
            {
                Master = this.AppContext.Master,
                Cache = this.AppContext.Cache,
                StatementsService = this.AppContext.StatementsService,
                DatabaseID = databaseIdentifier,
                StatementID = statementIdentifier
            });

            try
            {
                // The metric needs two more lookups, the database title and the statement name; an
                // exception from these, from building the command or from sending is swallowed.
                var sendAccountMappingsCreatedMetricHandler = new SendAccountMappingsCreatedMetricHandler(
                                    metricModel =>
                                    {
                                        HealthCheckMetricSender.SendHealthCheckMetric(SystemSettings, LicenceSettings, metricModel);
                                    });
                var sendAccountMappingsCreatedMetricCommand = new SendAccountMappingsCreatedMetricCommand
                {
                    AccountCount = response.TableResult.Rows.Count,
                    Database = DatabaseRepository.GetByID(databaseIdentifier.Value).Title,
                    Statement = GetStatementName(statementIdentifier),
                    UserID = this.AppContext.Master.User.ID,
                    WasSyncItemCreated = response.WasSyncItemCreated
                };
                sendAccountMappingsCreatedMetricHandler.Handle(sendAccountMappingsCreatedMetricCommand);
            }
            //if SendAccountMappingsCreatedMetricHandler throws an error we do not want the request to fail just because of the telemetry
            catch { }

            // Only the table is returned; WasSyncItemCreated is used only for telemetry.
            return new StandardJsonResult(response.TableResult);
        }

        /// <summary>
        /// Updates the account mappings with the new mappings
        /// </summary>
        [HttpPost]
        [Route]
        [Description("Updates the account mappings with the new mappings")]
        [DefaultWebApiNamingStrategyWithoutDictionaryKeyProcessing()]
        public void Update(Identifier<DatabaseId, DatabaseGuid> databaseID, int statementID, UpdateAccountMappingRequest request)
        {
            var databaseIdentifier = LookupDatabaseOrdinalId(databaseID);
            // Authorise covers read access and the licence; the next line adds the stricter right
            // to manage custom statements.
            Authorise(databaseIdentifier);
            DatabaseAuthoriser.AuthoriseManageFinanceCustomStatementsByID(databaseIdentifier.Value);
            Validate(statementID);

            // The source and item names are derived from the database and statement IDs and
            // identify the sync item that stores this statement's mappings. The same pair is used
            // for the lookup and for the write below, so they must stay in step.
            var sourceName = GetSyncSourceName(databaseIdentifier);
            var itemName = GetSyncItemName(statementID);

            var items = AppContext.Master.Items;
            var itemID = items.GetBySourceNameAndItemName(sourceName, itemName)
                              .ID;

            // The column names are read before any rename or drop, so validation sees the current
            // columns together with the requested renames.
            var existingColumnNames = items.GetSQLColumns(itemID).ToList();

            var dbDimensionNames = new GetDimensionNamesForDatabase(AppContext).GetDimensionNames(databaseIdentifier.Value);
            var validateNewDimensionNamesCommand = new ValidateExtraDimensionNamesCommand
            {
                ExistingDatabaseDimensionNames = dbDimensionNames,
                DataTable = request.DataTable,
                ExistingColumnNames = existingColumnNames,
                RenamedDimensions = request.UpdatedDimensionNames
            };
            // Validation runs before any column is changed, so if it throws, the sync item's
            // columns are left as they were.
            new ValidateExtraDimensionNames().Handle(validateNewDimensionNamesCommand);

            // Renames run before drops, so names in DimensionsToBeDeleted are matched against the
            // columns as they stand after renaming.
            RenameDimensionColumnsIfRequired(itemID, request.UpdatedDimensionNames);
            DeleteDimensionColumnsIfRequired(itemID, request.DimensionsToBeDeleted);

            // The SyncAPI instance lives only for the mapping write and is disposed afterwards.
            using (var sync = new SyncAPI(AppContext.Master))
            {
                var updateAccountMappingsForSyncItemCommand = new UpdateAccountMappingsForSyncItemCommand
                {
                    SourceName = sourceName,
                    ItemName = itemName,
                    Sync = sync,
                    DataTable = request.DataTable
                };
                new UpdateAccountMappingsForSyncItem().Handle(updateAccountMappingsForSyncItemCommand);
            }

            // Stored sort orders are matched by their old dimension name, so this must run before
            // new sort orders from the request are written.
            RenameCustomSortOrderDimensionIfRequired(statementID, request.UpdatedDimensionNames);

            CreateOrUpdateCustomSortOrderIfRequired(statementID, request.CustomSortOrders);

            try
            {
                // This follows the same telemetry pattern as GetAll, but AccountCount is the
                // number of rows sent in the request, and the int statementID is wrapped through
                // StatementId.From.
                var sendAccountMappingsUpdatedMetricHandler = new SendAccountMappingsUpdatedMetricHandler(
                                        metricModel =>
                                        {
                                            HealthCheckMetricSender.SendHealthCheckMetric(SystemSettings, LicenceSettings, metricModel);
                                        });
                var sendAccountMappingsUpdatedMetricCommand = new SendAccountMappingsUpdatedMetricCommand
                {
                    AccountCount = request.DataTable.Rows.Count,
                    Database = DatabaseRepository.GetByID(databaseIdentifier.Value).Title,
                    Statement = GetStatementName(StatementId.From(statementID)),
                    UserID = this.AppContext.Master.User.ID
                };
                sendAccountMappingsUpdatedMetricHandler.Handle(sendAccountMappingsUpdatedMetricCommand);
            }
            //if SendAccountMappingsUpdatedMetricHandler throws an error we do not want the request to fail just because of the telemetry
            catch { }
        }

        private static string GetSyncSourceName(DatabaseId databaseID)
        {
            return AccountMappingSyncDetails.GetAccountMappingSyncSourceName(databaseID);
        }

        private static string GetSyncItemName(int statementID)
        {
            return AccountMappingSyncDetails.GetAccountMappingSyncSourceItemName(statementID);
        }

        /// <summary>
        /// The SQL from DimensionEntities targets the "Account" dimension filtered by the
        /// balance-sheet predicate; the profit-and-loss variant below differs only in the
        /// predicate.
        /// </summary>
        private static EnumerableRowCollection<string> GetBalanceSheetAccountCodes(IDBQueryableConnection sqlConnection, DatabaseMetadata databaseMetadata)
        {
            var sql = DimensionEntities.GetSql(databaseMetadata, "Account", DimensionEntities.IsBalanceSheetStream);

            return GetAccountCodes(sqlConnection, sql);
        }

        private static EnumerableRowCollection<string> GetProfitAndLossAccountCodes(IDBQueryableConnection sqlConnection, DatabaseMetadata databaseMetadata)
        {
            var sql = DimensionEntities.GetSql(databaseMetadata, "Account", DimensionEntities.IsProfitAndLossStream);

            return GetAccountCodes(sqlConnection, sql);
        }

        /// <summary>
        /// The DataTable call runs the query at once, so it completes while the caller's connection
        /// is still open. Only the projection is deferred, and it takes the first column of each
        /// row as a string; a DBNull value becomes an empty string.
        /// </summary>
        private static EnumerableRowCollection<string> GetAccountCodes(IDBQueryableConnection sqlConnection, string sql)
        {
            return sqlConnection.DataTable(sql)
                .AsEnumerable()
                .Select(dt => dt[0].ToString());
        }

        /// <summary>
        /// Each entry is sent to the handler on its own, in list order. An empty list does nothing,
        /// and the list is expected to be non-null because Any() is called on it.
        /// </summary>
        private void CreateOrUpdateCustomSortOrderIfRequired(int statementID, List<UpdateCustomSortOrder> customSortOrders)
        {
            if (customSortOrders.Any())
            {
                foreach(var s in customSortOrders)
                {
                    var handler = AppContext.StatementsService.UpdateCustomSortOrderByStatementDimension;
                    var command = new UpdateCustomSortOrderByStatementDimensionCommand
                    {
                        StatementID = statementID,
                        DimensionName = s.DimensionName,
                        SortOrder = s.SortOrder
                    };
                    handler.Handle(command);
                }
            }
        }

        /// <summary>
        /// The database name keys both the metadata cache (the value is generated on a miss) and
        /// the connection string. The connection is disposed once the shared-code handler returns,
        /// after both code sets have been read.
        /// </summary>
        private IList<string> DatabaseSharedAccountCodes(DatabaseId databaseID)
        {
            var databaseName = DatabaseRepository.GetByID(databaseID.Value).Name;
            var databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(databaseName);
            using (var sqlConnection = new WrappedSqlConnection(new SqlConnection(AppContext.Master.Databases.GetConnectionString(databaseName))))
            {
                var query = new GetDatabaseSharedAccountCodesQuery
                {
                    BalanceSheetAccountCodes = GetBalanceSheetAccountCodes(sqlConnection, databaseMetadata),
                    ProfitAndLossAccountCodes = GetProfitAndLossAccountCodes(sqlConnection, databaseMetadata)
                };
                return new GetDatabaseSharedAccountCodes().Handle(query);
            }
        }

        /// <summary>
        /// Two separate checks are made: read access to the database, then the licence flag.
        /// Without the licence, NotAuthorisedException is thrown even when the read check passed.
        /// </summary>
        private void Authorise(DatabaseId databaseID)
        {
            DatabaseAuthoriser.AuthoriseReadByID(databaseID.Value);

            if (!this.LicenceSettings.Licence_Financial_Statements)
            {
                throw new NotAuthorisedException();
            }
        }

        /// <summary>
        /// A statement that uses an existing top-level dimension is refused with a 400 unless it is
        /// the default; e.g. UsesExistingTLD=true with IsDefault=false is refused, while true with
        /// true passes.
        /// </summary>
        private void Validate(int statementID)
        {
            var statementHandler = this.AppContext.StatementsService.GetStatementByID;
            var statementQuery = new GetStatementByIDQuery(statementID);
            var statement = statementHandler.Handle(statementQuery);

            if(statement.UsesExistingTLD && !statement.IsDefault)
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }
        }

        /// <summary>
        /// A null list is skipped; each named column is dropped with a separate call.
        /// </summary>
        private void DeleteDimensionColumnsIfRequired(int syncItemID, List<String> dimensionsToBeDeleted)
        {
            if (dimensionsToBeDeleted != null)
            {
                foreach (var dimension in dimensionsToBeDeleted)
                {
                    AppContext.Master.Items.DropColumn(syncItemID, dimension);
                }
            }
        }

        /// <summary>
        /// The whole statement is loaded just to read its Name.
        /// </summary>
        private string GetStatementName(StatementId statementID)
        {
            var handler = this.AppContext.StatementsService.GetStatementByID;
            var query = new GetStatementByIDQuery(statementID.Value);
            return handler.Handle(query).Name;
        }

        /// <summary>
        /// Each pair renames one column of the sync item, in order; e.g. FromValue "Region" with
        /// ToValue "Area" renames column Region to Area.
        /// </summary>
        private void RenameDimensionColumnsIfRequired(int syncItemID, IEnumerable<UpdateDimensionNameValues> updatedDimensionNames)
        {
            if (updatedDimensionNames.Any())
            {
                var itemContext = AppContext.Master.Items;
                foreach (var dimension in updatedDimensionNames)
                {
                    var fromColumnName = dimension.FromValue;
                    var toColumnName = dimension.ToValue;
                    itemContext.RenameColumn(syncItemID, fromColumnName, toColumnName);
                }
            }
        }

        /// <summary>
        /// Only stored sort orders whose DimensionName equals some FromValue are rewritten. ID,
        /// StatementID and SortOrder are kept, and only the name changes to ToValue.
        /// </summary>
        private void RenameCustomSortOrderDimensionIfRequired(int statementID, IEnumerable<UpdateDimensionNameValues> updatedDimensionNames)
        {
            if (updatedDimensionNames.Any())
            {
                var customSortOrders = this.AppContext.StatementsService.GetCustomSortOrderByStatementID
                    .Handle(new GetCustomSortOrderByStatementIDQuery { StatementID = statementID });

                foreach (var customSortOrder in customSortOrders)
                {
                    // SingleOrDefault throws InvalidOperationException if two renames share the
                    // same FromValue.
                    var correspondingUpdatedDimensionName = updatedDimensionNames.SingleOrDefault(o => o.FromValue == customSortOrder.DimensionName);
                    if (correspondingUpdatedDimensionName != null)
                    {
                        this.AppContext.StatementsService.UpdateCustomSortOrder.Handle(new UpdateCustomSortOrderCommand
                        {
                            Updated = new FS.Models.CustomSortOrder
                            {
                                ID = customSortOrder.ID,
                                StatementID = customSortOrder.StatementID,
                                DimensionName = correspondingUpdatedDimensionName.ToValue,
                                SortOrder = customSortOrder.SortOrder
                            }
                        });
                    }
                }
            }
        }
    }
}
