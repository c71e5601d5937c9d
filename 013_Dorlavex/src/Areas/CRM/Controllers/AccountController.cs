/*
 * Renders the CRM account page for an existing account, for an account found by its number, or for
 * a blank new account. With an ID it loads the account and whether the current user may edit it.
 * With only a number it redirects to the same page by ID through the CRM default route. Otherwise
 * it titles the page as new. In the non-redirect cases it then adds reference lists, the
 * configured CRM links, the custom field configuration and the list of owners to the view model's
 * key values, and renders the standard view.
 */
using Dorlavex.Controllers;
using Dorlavex.MultiLingual;
using Dorlavex.SharedModels;
using System;
using System.Linq;
using System.Web.Mvc;
using Dorlavex.Constants;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Repositories;
using LanguageResources = Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Areas.CRM.Controllers
{
    public class AccountController : BaseController
    {
        public AccountController(
            IAuthorisationRequestor applicationUser,
            IFavouriteContext favourites,
            ISystemSettingRepository systemSettings,
            IGlobalIdentifierLookup globalIdentifierLookup
        )
        {
            ApplicationUser = applicationUser;
            Favourites = favourites;
            SystemSettings = systemSettings;
            GlobalIdentifierLookup = globalIdentifierLookup;
        }

        /// <summary>
        /// Passed with Favourites and SystemSettings to CRMViewModelHelper, which resolves internal
        /// CRM links for this user.
        /// </summary>
        private IAuthorisationRequestor ApplicationUser { get; }
        private IFavouriteContext Favourites { get; }
        private ISystemSettingRepository SystemSettings { get; }
        /// <summary>
        /// Turns each user's numeric ID into the global identifier placed in the owners list.
        /// </summary>
        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        [HttpGet]
        public ActionResult Index(int? id, string number)
        {
            var viewModel = new Dorlavex.ViewModels.StandardViewModel(AppContext, true, true, false);
            Dorlavex.CRM.Models.Account account = null;
            // An id of 0 counts as no id, so ?id=0 opens the new-account form unless a number is
            // also given.
            bool hasAccount = id != null && id != 0;
            bool hasNumber = !string.IsNullOrEmpty(number);

            // The id takes precedence when both id and number are given, and the number is then
            // ignored.
            if (hasAccount)
            {
                account = AppContext.CRM.Accounts.GetByID(id.Value);
                var isEditable = AppContext.CRM.Accounts.CurrentUserCanEdit(account.ID);
                viewModel.PageTitle = account.Name;

                viewModel.KeyValues.Add("account", account);
                viewModel.KeyValues.Add("isEditable", isEditable);
            }
            else if (hasNumber)
            {
                //If we don't have an account id but do have a number redirect to the url with the id
                account = AppContext.CRM.Accounts.GetByNumber(number);
                // The redirect puts the id in the URL. For example, a number that belongs to the
                // account with ID 42 leads to CRM/Account/Index/42, which then takes the
                // hasAccount branch.
                return RedirectToRoute(CRMAreaRegistration.CRM_DEFAULT_ROUTE_NAME, new { Controller = "Account", Action = "Index", id = account.ID });
            }
            else
            {
                viewModel.PageTitle = LanguageResources.Language.NewAccount;
            }

            var activityStatuses = AppContext.CRM.ActivityStatuses.GetAll();
            viewModel.KeyValues.Add("activityStatuses", activityStatuses);

            var activityTypes = AppContext.CRM.ActivityTypes.GetAll();
            viewModel.KeyValues.Add("activityTypes", activityTypes);

            var contactMethods = AppContext.CRM.ContactMethods.GetAll();
            viewModel.KeyValues.Add("contactMethods", contactMethods);
            
            var (crmAccountUrl, crmDashboardUrl) = CRMViewModelHelper.GetConfiguredUrlValues(
                AppContext.Master,
                currentUser: ApplicationUser,
                favourites: Favourites,
                systemSettings: SystemSettings,
                Url);
            
            viewModel.KeyValues.Add("crmAccountUrl", (object)crmAccountUrl); 
            viewModel.KeyValues.Add("crmDashboardUrl", (object)crmDashboardUrl);

            // For a new account, account is null, so null is passed as the custom field values.
            var customisationConfig = AppContext.CRM.Customisations.GetCustomisationConfigurationForRelatedEntity(RelatedEntityTypes.Account, false, account?.CustomFieldValues);
            viewModel.KeyValues.Add("customisationConfiguration", customisationConfig);

            // Lists the users returned by the WithoutAuth_ call, each keyed by global ID, and
            // falls back to Username when Name is null. The Select is deferred, so it runs when
            // the value is enumerated, not at this line.
            var owners = AppContext.Master.Users.WithoutAuth_GetAll()
                .Select(u => new { id = GlobalIdentifierLookup.ToGlobalId<UserId>(u.ID), name = u.Name ?? u.Username });

            viewModel.KeyValues.Add("owners", owners);

            var paymentStatuses = AppContext.CRM.PaymentStatuses.GetAll();
            viewModel.KeyValues.Add("paymentStatuses", paymentStatuses);

            viewModel.ScriptBundleNames.Add("views-crm-account-index");
            viewModel.StylesheetBundleNames.Add("crm-account-index");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("js-tab-page");

            return View(STANDARD_VIEW_NAME, viewModel);
        }
    }
}
