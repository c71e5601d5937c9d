/*
 * Serves three CRM administration pages: customisations, deleted records and property mappings.
 * Each action calls the CRM administrator check before it reads any data. It then fills a
 * StandardViewModel with a title, page data under string keys, script and stylesheet bundles and
 * body classes, and renders the shared standard view. System settings and the global identifier
 * lookup come in through the constructor, and only Mappings uses them.
 */
using System.Web.Mvc;
using Dorlavex.Identity;
using Dorlavex.Master.Repositories;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.ViewModels;

namespace Dorlavex.Areas.CRM.Controllers.Administration
{
    public class HomeController : BaseController
    {
        /// <summary>
        /// Both dependencies are supplied by the caller and stored in read-only properties.
        /// </summary>
        public HomeController(ISystemSettingRepository systemSettings, IGlobalIdentifierLookup globalIdentifierLookup)
        {
            this.SystemSettings = systemSettings;
            this.GlobalIdentifierLookup = globalIdentifierLookup;
        }

        private ISystemSettingRepository SystemSettings { get; }

        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        public ActionResult Customisations()
        {
            // The check comes first, so no page data is built before administrator rights are
            // confirmed.
            this.AppContext.CRM.AuthoriseAdministrator();

            var viewModel = new StandardViewModel(AppContext, true, true)
            {
                PageTitle = Language.Customisations
            };

            viewModel.ScriptBundleNames.Add("views-crm-administration-home-customisations");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");

            return View(STANDARD_VIEW_NAME, viewModel);
        }

        public ActionResult Deleted()
        {
            this.AppContext.CRM.AuthoriseAdministrator();

            var viewModel = new StandardViewModel(AppContext, true, true)
            {
                PageTitle = Language.Deleted
            };

            // The deleted contact types are passed to the page whole under "deletedTypes", with no
            // filtering here.
            var deletedTypes = this.AppContext.CRM.Deleted.GetDeletedContactTypes();
            viewModel.KeyValues.Add("deletedTypes", deletedTypes);

            viewModel.ScriptBundleNames.Add("views-crm-administration-home-deleted");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");

            return View(STANDARD_VIEW_NAME, viewModel);
        }

        public ActionResult Mappings()
        {
            this.AppContext.CRM.AuthoriseAdministrator();

            var viewModel = new StandardViewModel(AppContext, true, true)
            {
                PageTitle = Language.Mappings
            };

            // Every user is passed in, read through the WithoutAuth_ call, together with the
            // lookup that SetAccessibleUsers takes as an argument.
            viewModel.SetAccessibleUsers(this.AppContext.Master.Users.WithoutAuth_GetAll(),
                this.GlobalIdentifierLookup);

            // Both the property mappings and the mapped items are requested for the "Account"
            // entity type.
            viewModel.KeyValues.Add("AccountPropertyMappings",
                this.AppContext.CRM.PropertyMappings.GetPropertyMappings("Account"));

            viewModel.KeyValues.Add("AccountMappedItems",
                this.AppContext.CRM.MappedItems.GetMappedItems("Account", true));

            // This value comes from the injected system settings, not from the CRM context used
            // for the other entries.
            viewModel.KeyValues.Add("OverwriteExistingValues",
                this.SystemSettings.CRM_OverwriteExistingValues);

            // Lets the page know whether an update is already scheduled.
            viewModel.KeyValues.Add("ScheduledUpdateExists",
                this.AppContext.CRM.Updates.ScheduledUpdateExists);

            viewModel.ScriptBundleNames.Add("views-shared-sync-item-data");
            viewModel.ScriptBundleNames.Add("views-crm-administration-home-mappings");
            viewModel.ScriptBundleNames.Add("crm-administration-home-property-mappings-js2");
            viewModel.ScriptBundleNames.Add("shared-schedule-js2");
            viewModel.StylesheetBundleNames.Add("crm-administration-home-mappings");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");
            viewModel.BodyClasses.Add("no-padding");

            return View(STANDARD_VIEW_NAME, viewModel);
        }
    }
}
