/*
 * Lists and replaces the financial year bands of one database through the financial year band
 * service. Reading needs read access to the database, and replacing needs manage rights for
 * finance custom statements. Replace deletes every band the private lookup returns and then
 * creates each posted band under the route's database ID, so the body becomes the complete set.
 */
using Dorlavex.FS.Handlers.FinancialYearBand;
using Dorlavex.FS.Models;

using Dorlavex.Master.Authorisers.Databases;

using Dorlavex.Master.Models;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;

namespace Dorlavex.Controllers.API.Databases.FSCustomStatements
{
    [RoutePrefix("api/databases/{databaseID}/financialYearBands")]
    public class FinancialYearBandsController : BaseApiController
    {
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }

        public FinancialYearBandsController(IDatabaseAuthoriser databaseAuthoriser)
        {
            DatabaseAuthoriser = databaseAuthoriser;
        }

        [HttpGet]
        [Route("")]
        public IEnumerable<FinancialYearBand> GetAll(int databaseID)
        {
            DatabaseAuthoriser.AuthoriseReadByID(databaseID);

            // GetAll shares this lookup with Replace, so both read the bands through the same
            // query.
            return GetAllByDatabaseID(databaseID);
        }

        [HttpPut]
        [Route("")]
        public void Replace(int databaseID, [FromBody] IEnumerable<FinancialYearBand> models)
        {
            DatabaseAuthoriser.AuthoriseManageFinanceCustomStatementsByID(databaseID);

            //Delete all existing then recreate
            var existingYearBands = GetAllByDatabaseID(databaseID);

            // An empty body leaves the database with no bands; old and new bands are never merged.
            foreach (var financialYearBand in existingYearBands)
            {
                AppContext.Master.FinancialStatementService.FinancialYearBandService.DeleteNewFinancialYearBand.Handle(new DeleteFinancialYearBandCommand { FinancialYearBandID = financialYearBand.ID });
            }

            foreach (var financialYearBand in models)
            {
                // Each created band is tied to the route's databaseID.
                AppContext.Master.FinancialStatementService.FinancialYearBandService.CreateNewFinancialYearBand.Handle(new Dorlavex.FS.Handlers.FinancialYearBand.CreateNewFinancialYearBandCommand
                {
                    DatabaseID = databaseID,
                    FinancialYearBand = financialYearBand
                });
            }

        }

        /// <summary>
        /// Builds the database-scoped query and runs it, with no access check of its own, so each
        /// caller must authorise first.
        /// </summary>
        private IEnumerable<FinancialYearBand> GetAllByDatabaseID(int databaseID)
        {
            var getFinancialYearBandQuery = new GetFinancialYearBandsByDatabaseIDQuery
            {
                DatabaseID = databaseID
            };

            return AppContext.Master.FinancialStatementService.FinancialYearBandService.GetFinancialYearBandsByDatabaseID.Handle(getFinancialYearBandQuery);
        }
    }
}
