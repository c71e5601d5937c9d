/*
 * Web API endpoints that read and replace the retained earnings mapping of one database. Both
 * actions call Authorise first and then delegate to the master RetainedEarningsMappingService, so
 * each request is checked before the mapping is touched.
 */
using System.Web.Http;
using Dorlavex.FS.Models;
using Dorlavex.Identity;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Dorlavex.Sync.Server.ItemData;
using Shared.Sql.Connection;
using Shared.Exceptions;

namespace Dorlavex.Controllers.API.Databases.FSCustomStatements
{
    [RoutePrefix("api/databases/{databaseID}/retainedEarnings")]
    public class RetainedEarningsController : BaseApiController
    {
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }
        private ISyncItemDatabaseObjectRepository SyncItemDatabaseObjectRepository { get; }
        private ISyncSqlConnectionCache SyncSqlConnectionCache { get; }
        private ISettingContext Settings { get; }

        public RetainedEarningsController(
            IDatabaseAuthoriser databaseAuthoriser, 
            ISyncItemDatabaseObjectRepository syncItemDatabaseObjectRepository, 
            ISyncSqlConnectionCache syncSqlConnectionCache, 
            ISettingContext settings)
        {
            DatabaseAuthoriser = databaseAuthoriser;
            SyncItemDatabaseObjectRepository = syncItemDatabaseObjectRepository;
            SyncSqlConnectionCache = syncSqlConnectionCache;
            Settings = settings;
        }

        /// <summary>
        /// Authorisation has three parts: the database-level manage permission, financial statement
        /// access for the current user, and the retained earnings feature flag. If either of the
        /// last two is false, NotAuthorisedException is thrown.
        /// </summary>
        private void Authorise(int databaseID)
        {
            DatabaseAuthoriser.AuthoriseManageFinanceCustomStatementsByID(databaseID);

            if (!AppContext.IsFinancialStatementsAccessibleToCurrentUser() || !AppContext.Master.FeatureFlagRepository.Feature_FSRetainedEarnings)
                throw new NotAuthorisedException();
        }

        [HttpGet, Route("")]
        public IRetainedEarnings GetRetainedEarnings(int databaseID)
        {
            Authorise(databaseID);

            // The second argument is passed as null.
            return AppContext.Master.RetainedEarningsMappingService.GetRetainedEarningsMapping(databaseID,null);
        }

        [HttpPut, Route("")]
        public void SetRetainedEarnings(int databaseID, [FromBody] RetainedEarnings retainedEarnings)
        {
            Authorise(databaseID);

            // The organisation's subdomain is passed to the service, with null as the default when
            // GetValueOrDefault has no value.
            AppContext.Master.RetainedEarningsMappingService.SetRetainedEarningsMapping(databaseID, retainedEarnings, AppContext.Master.Organisation.Subdomain.GetValueOrDefault((Subdomain)null));
        }
    }
}
