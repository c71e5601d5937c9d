/*
 * Lists and updates the bank accounts attached to one cash flow statement of a database. GetAll
 * takes identifier values, resolves them to ordinal IDs through base-class lookups, and runs the
 * read check. UpdateAll takes plain integer IDs and wraps the statement ID with StatementId.From.
 * Both load the master database record, build a query or command from its ID, and run a handler
 * created on the spot. GetAll's handler gets the settings context and UpdateAll's gets the
 * database settings context.
 */
using Newtonsoft.Json;
using OpenFeature;
using Dorlavex.Controllers.API.Databases.FSCustomStatements.BankAccountHandlers;
using Dorlavex.Identity;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Shared;
using Shared.CQS;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Web.Http;

namespace Dorlavex.Controllers.API.Databases.FSCustomStatements
{
    [RoutePrefix("api/databases/{databaseID}/statement/{statementID}/bankaccounts")]
    public class CashFlowBankAccountsController : BaseApiController
    {
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }
        private IDatabaseSettingsContext DatabaseSettings { get; }
        private ISettingContext Settings { get; }

        private IDatabaseRepository DatabaseRepository { get; }

        public CashFlowBankAccountsController(
            IDatabaseAuthoriser databaseAuthoriser,
            IDatabaseSettingsContext databaseSettings,
            ISettingContext settings,
            IDatabaseRepository databaseRepository)
        {
            DatabaseAuthoriser = databaseAuthoriser;
            DatabaseSettings = databaseSettings;
            Settings = settings;
            DatabaseRepository = databaseRepository;
        }

        [HttpGet]
        [Route("")]
        [Description("Retrieves all the bank accounts for a cash flow per database")]
        public List<string> GetAll(Identifier<DatabaseId, DatabaseGuid> databaseID, Identifier<StatementId, StatementGuid> statementID)
        {
            // The route identifier is resolved to its ordinal form, and its Value feeds both the
            // authorisation check and the repository lookup.
            var database = LookupDatabaseOrdinalId(databaseID);
            DatabaseAuthoriser.AuthoriseReadByID(database.Value);

            // The handler receives the ID from the loaded master record rather than the raw route
            // value.
            var masterDatabase = DatabaseRepository.GetByID(database.Value);

            var request = new GetCashFlowBankAccountsForStatementQuery
            {
                DatabaseID = masterDatabase.ID,
                StatementID = LookupStatementOrdinalId(statementID)
            };

            // Only the BankAccounts list from the handler's result is returned to the client.
            return new GetCashFlowBankAccountsForStatement(Settings).Handle(request).BankAccounts;
        }

        [HttpPut]
        [Route("")]
        [Description("Updates all the bank accounts for a cash flow per database")]
        public void UpdateAll([FromUri] int databaseID, [FromUri] int statementID, UpdateBankAccountsRequest request)
        {
            // Updating needs the manage-custom-statements check rather than the read check that
            // GetAll uses.
            DatabaseAuthoriser.AuthoriseManageFinanceCustomStatementsByID(databaseID);

            var masterDatabase = DatabaseRepository.GetByID(databaseID);

            var createRequest = new UpdateCashFlowBankAccountsForStatementCommand
            {
                DatabaseID = masterDatabase.ID,
                StatementID = StatementId.From(statementID),
                AccountCodes = request.AccountCodes,
            };

            new UpdateCashFlowBankAccountsForStatement(DatabaseSettings).Handle(createRequest);
        }
    }

    /// <summary>
    /// Body of the PUT request; all the account codes travel in one string property.
    /// </summary>
    public class UpdateBankAccountsRequest
    {
        public string AccountCodes { get; set; }
    }
}
