using System.Threading.Tasks;
using System.Web.Mvc;
using Dorlavex.Controllers.Handlers;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.SharedModels;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Repositories;
using Dorlavex.ViewModels;

namespace Dorlavex.Controllers
{
    /// <summary>
    /// Serves the analytics page shell for a single database.
    /// </summary>
    public class AnalyticsController : Base2Controller
    {
        public AnalyticsController(IAuthorisationRequestor applicationUser,
            IDatabaseAuthoriser databaseAuthoriser,
            IDatabaseRepository databaseRepository, ISystemSettingRepository systemSettingRepository, IFederatedApiSettingsRepository federatedApiSettingsRepository)
        {
            ApplicationUser = applicationUser;
            DatabaseAuthoriser = databaseAuthoriser;
            DatabaseRepository = databaseRepository;
            SystemSettingRepository = systemSettingRepository;
            FederatedApiSettingsRepository = federatedApiSettingsRepository;
        }

        private IAuthorisationRequestor ApplicationUser { get; }
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }
        private IDatabaseRepository DatabaseRepository { get; }
        private ISystemSettingRepository SystemSettingRepository { get; }
        private IFederatedApiSettingsRepository FederatedApiSettingsRepository { get; }

        [HttpGet]
        public async Task<ActionResult> Database(int id)
        {
            // The section permission and the per-database check both run before the readiness
            // check and before any data is loaded.
            ApplicationUser.Authorise("Databases");
            DatabaseAuthoriser.AuthoriseQueryByID(id);

            if (!DatabaseRepository.IsDatabaseReady(id))
            {
                // A database that is not ready fails with a localised message, so the page never
                // renders.
                throw new System.Exception(Language.DatabaseIsUnavailable);
            }

            // The head and body assets come from the shared app bundle. Only the title is specific
            // to the database.
            var result = await new GetAnalyticsAppAssets().Handle(new GetAnalyticsAppAssetsQuery {AppContext = AppContext, SystemSettingsRepository = SystemSettingRepository });

            var title = DatabaseRepository.GetByID(id).Title;

            // The database title is used for both the page title and the header.
            return View("Index", new AnalyticsAppViewModel
                                 {
                                     Body = result.Body,
                                     Head = result.Head,
                                     PageTitle = title,
                                     PageHeader = title,
                                     FederatedApiUrl =  FederatedApiSettingsRepository.FederatedApiUrl
                                 });
        }

        // In the node project the two routes are checked before the generic /Cache/ route and redirected to analytics/database
        // to avoid having to refactor or duplicate code in .NET - the actions will do the same thing
        // for now, we will keep the logic inside the analytics Database action Task
        // .net will throw a ambiguous match exception on .net if we define routes that are the same with only casing difference
        [HttpGet]
        public async Task<ActionResult> ModeBuilderDatabase(int id)
        {
            // Behaves exactly like Database, including every authorisation check.
            return await Database(id);
        }
    }
}
