/*
 * Handles create, read, update and delete for the financial currency setting stored for each
 * database. It also lists the local currencies used by databases that share the same reporting
 * currency. Writes and deletes need the manage-custom-statements permission on the route's
 * database, and reads need read permission. Create and update return the stored setting, re-read
 * through the private by-database lookup, rather than echoing the request body.
 */
using Dorlavex.Controllers.API.Serialisation;
using Dorlavex.FS.Models;

using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using OpenFeature;
using CreateNewFinancialCurrencyCommandHandler = Dorlavex.FS.Handlers.FinancialCurrency.CreateNewFinancialCurrencyHandler;
using CreateNewFinancialCurrencyCommand = Dorlavex.FS.Handlers.FinancialCurrency.CreateNewFinancialCurrencyCommand;
using UpdateFinancialCurrencyCommand = Dorlavex.FS.Handlers.FinancialCurrency.UpdateFinancialCurrencyCommand;
using UpdateFinancialCurrencyCommandHandler = Dorlavex.FS.Handlers.FinancialCurrency.UpdateFinancialCurrencyHandler;
using DeleteFinancialCurrencyCommandHandler = Dorlavex.FS.Handlers.FinancialCurrency.DeleteFinancialCurrencyHandler;
using DeleteFinancialCurrencyCommand = Dorlavex.FS.Handlers.FinancialCurrency.DeleteFinancialCurrencyCommand;
using GetAllFinancialCurrenciesHandler = Dorlavex.FS.Handlers.FinancialCurrency.GetAllFinancialCurrenciesHandler;
using GetFinancialCurrencyByDatabaseIDQuery = Dorlavex.FS.Handlers.FinancialCurrency.GetFinancialCurrencyByDatabaseIDQuery;

namespace Dorlavex.Controllers.API.Databases.FSCustomStatements
{
    [RoutePrefix("api/databases/{databaseID}/financialCurrency")]
    public class FinancialCurrencyController : BaseApiController
    {
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }

        public FinancialCurrencyController(IDatabaseAuthoriser databaseAuthoriser)
        {
            DatabaseAuthoriser = databaseAuthoriser;
        }

        [HttpPost]
        [Route("")]
        [DefaultWebApiNamingStrategyWithoutDictionaryKeyProcessing]
        public FinancialCurrency Create(int databaseID, [FromBody] FinancialCurrency financialCurrency)
        {
            DatabaseAuthoriser.AuthoriseManageFinanceCustomStatementsByID(databaseID);
            // The route's databaseID overwrites any DatabaseID sent in the body, so the record is
            // always created under the database that was authorised.
            financialCurrency.DatabaseID = databaseID;

            var createCommand = new CreateNewFinancialCurrencyCommand
            {
                FinancialCurrency = financialCurrency
            };
            AppContext.Master.FinancialStatementService.FinancialCurrencyService.CreateNewFinancialCurrency.Handle(createCommand);

            // The response is re-read from storage, so it reflects whatever the create handler
            // actually stored for this database.
            return GetByDatabaseID(databaseID);
        }

        [HttpPut]
        [Route("")]
        [DefaultWebApiNamingStrategyWithoutDictionaryKeyProcessing]
        public FinancialCurrency Update(int databaseID, [FromBody] FinancialCurrency financialCurrency)
        {
            DatabaseAuthoriser.AuthoriseManageFinanceCustomStatementsByID(databaseID);
            // If the database has no currency, the lookup's null gives a null ID, which never
            // equals the body's ID, so this also returns 404. A body ID that belongs to another
            // database's currency is likewise rejected.
            if (GetByDatabaseID(databaseID)?.ID != financialCurrency.ID)
                throw new HttpResponseException(HttpStatusCode.NotFound);
            financialCurrency.DatabaseID = databaseID;

            var command = new UpdateFinancialCurrencyCommand
            {
                FinancialCurrency = financialCurrency
            };

            AppContext.Master.FinancialStatementService.FinancialCurrencyService.UpdateFinancialCurrency.Handle(command);

            return GetByDatabaseID(databaseID);
        }
     
        [HttpGet]
        [Route("")]
        [DefaultWebApiNamingStrategyWithoutDictionaryKeyProcessing]
        public FinancialCurrency GetForDatabase(int databaseID)
        {
            // Only read permission is needed here, unlike the writes, which need the manage
            // permission.
            DatabaseAuthoriser.AuthoriseReadByID(databaseID);

            return GetByDatabaseID(databaseID);
        }

        [HttpGet]
        [Route("localCurrencies")]
        [DefaultWebApiNamingStrategyWithoutDictionaryKeyProcessing]
        public IEnumerable<string> GetLocalCurrencies(int databaseID)
        {
            DatabaseAuthoriser.AuthoriseReadByID(databaseID);

            var financialCurrencies = AppContext.Master.FinancialStatementService.FinancialCurrencyService.GetAllFinancialCurrencies.Handle();
            // SingleOrDefault throws if more than one currency record has this DatabaseID, and
            // returns null if none does.
            var currentFinancialCurrency = financialCurrencies.SingleOrDefault(financialCurrency => financialCurrency.DatabaseID == databaseID);

            if(currentFinancialCurrency == null)
            {
                // A database without a currency setting has no reporting currency to compare
                // against, so the result is empty.
                return new List<string>();
            }

            var reportingCurrency = currentFinancialCurrency.ReportingCurrency;
            // For example, take reporting currency USD and two USD-reporting databases whose
            // entity currencies are {EUR, USD} and {EUR, GBP}. The result is EUR and GBP:
            // duplicates are dropped and the reporting currency itself is excluded. The query is
            // deferred and only runs when the result is enumerated.
            var localCurrencies = financialCurrencies.Where(currency => currency.ReportingCurrency == reportingCurrency)
                                                    .SelectMany(financialCurrency => financialCurrency.DimensionEntityCurrencies.Values)
                                                    .Distinct()
                                                    .Where(localCurrency => localCurrency != reportingCurrency);

            return localCurrencies;
        }

        [HttpDelete]
        [Route("{financialCurrencyID}")]
        public void Delete(int databaseID, [FromUri] int financialCurrencyID)
        {
            DatabaseAuthoriser.AuthoriseManageFinanceCustomStatementsByID(databaseID);
            // The same ownership check as Update applies: the ID to delete must be the currency of
            // this route's database, otherwise the response is 404.
            if (GetByDatabaseID(databaseID)?.ID != financialCurrencyID)
                throw new HttpResponseException(HttpStatusCode.NotFound);
            var deleteCommand = new DeleteFinancialCurrencyCommand
            {
                FinancialCurrencyID = financialCurrencyID
            };
            AppContext.Master.FinancialStatementService.FinancialCurrencyService.DeleteFinancialCurrency.Handle(deleteCommand);
        }

        /// <summary>
        /// Shared lookup used for the ownership checks and for the responses. Callers treat a null
        /// result as the database having no currency.
        /// </summary>
        FinancialCurrency GetByDatabaseID(int databaseID)
        {
            var query = new GetFinancialCurrencyByDatabaseIDQuery
            {
                DatabaseID = databaseID
            };

            var financialCurrency = AppContext.Master.FinancialStatementService.FinancialCurrencyService.GetFinancialCurrencyByDatabaseID.Handle(query);

            return financialCurrency;
        }
    }
}
