/*
 * Serves the main CRM pages: accounts, activities, agenda, campaigns, contacts and leads. It also
 * offers a phone-number lookup that redirects to the matching record. Each page action first calls
 * the CRM access check, then fills a StandardViewModel with a title, named page data, bundles and
 * body classes, and renders the shared standard view. Most pages share one step,
 * GetAccessibleOwnersAndTeams, which turns a list of user IDs into owner choices and team names.
 * The constructor stores four injected services, and the Accounts and Agenda actions pass them on
 * to CRMViewModelHelper to get the two configured URLs.
 */
namespace Dorlavex.Areas.CRM.Controllers
{
    using Database;
    using Identity;
    using Master.Contexts;
    using Master.Models;
    using Master.Repositories;
    using MultiLingual.LanguageResources;
    using Dorlavex.CRM;
    using SharedModels;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Mvc;
    using ViewModels;

    public class HomeController : BaseController
    {
        /// <summary>
        /// Stores the current-user requestor, favourites, system settings and the identifier
        /// lookup. The first three are read only by CRMViewModelHelper.GetConfiguredUrlValues.
        /// </summary>
        public HomeController(IAuthorisationRequestor applicationUser, IFavouriteContext favourites, ISystemSettingRepository systemSettings, IGlobalIdentifierLookup globalIdentifierLookup)
        {
            this.ApplicationUser = applicationUser;
            this.Favourites = favourites;
            this.SystemSettings = systemSettings;
            this.GlobalIdentifierLookup = globalIdentifierLookup;
        }

        private IAuthorisationRequestor ApplicationUser { get; }

        private IFavouriteContext Favourites { get; }

        private ISystemSettingRepository SystemSettings { get; }

        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        public ActionResult Accounts()
        {
            // The access check runs before any CRM or user data is read.
            this.AppContext.CRM.AuthoriseAccess();

            var viewModel = new StandardViewModel(AppContext, true, true)
            {
                PageTitle = Language.Accounts
            };

            // The helper returns a pair, which is deconstructed here into the account URL and the
            // dashboard URL and added under separate keys.
            var (crmAccountUrl, crmDashboardUrl) = CRMViewModelHelper.GetConfiguredUrlValues(
                AppContext.Master,
                this.ApplicationUser,
                this.Favourites,
                this.SystemSettings,
                this.Url);

            viewModel.KeyValues.Add("crmAccountUrl", crmAccountUrl);
            viewModel.KeyValues.Add("crmDashboardUrl", crmDashboardUrl);

            // The account repository decides which owner IDs are accessible, and the helper turns
            // them into owner choices and team names.
            var (accessibleOwners, accessibleTeams) =
                GetAccessibleOwnersAndTeams(this.AppContext.CRM.Accounts.GetAccessibleOwnerIDs());
            viewModel.KeyValues.Add("accessibleOwners", accessibleOwners);
            viewModel.KeyValues.Add("accessibleTeams", accessibleTeams);

            viewModel.ScriptBundleNames.Add("views-crm-home-accounts");
            viewModel.StylesheetBundleNames.Add("crm-home-accounts");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");

            return View(STANDARD_VIEW_NAME, viewModel);
        }

        public ActionResult Activities()
        {
            this.AppContext.CRM.AuthoriseAccess();

            var viewModel = new StandardViewModel(AppContext, true, true)
            {
                PageTitle = Language.Activities
            };

            var (accessibleOwners, accessibleTeams) =
                GetAccessibleOwnersAndTeams(this.AppContext.CRM.Activities.GetAccessibleOwnerIDs());
            viewModel.KeyValues.Add("accessibleOwners", accessibleOwners);
            viewModel.KeyValues.Add("accessibleTeams", accessibleTeams);

            // Each campaign is reduced to an anonymous object with only its ID and name, so the
            // page gets {id, name} pairs rather than full campaign records.
            var campaigns = this.AppContext.CRM.Campaigns.GetAll().Select(c => new {id = c.ID, name = c.Name});
            viewModel.KeyValues.Add("campaigns", campaigns);

            var statuses = this.AppContext.CRM.ActivityStatuses.GetAll();
            viewModel.KeyValues.Add("activityStatuses", statuses);

            var types = this.AppContext.CRM.ActivityTypes.GetAll();
            viewModel.KeyValues.Add("activityTypes", types);

            // The repository returns the earliest and latest activity years as a pair, which is
            // split into two keys.
            var (minYear, maxYear) = this.AppContext.CRM.Activities.GetMinMaxActivityYears();
            viewModel.KeyValues.Add("minActivityYear", minYear);
            viewModel.KeyValues.Add("maxActivityYear", maxYear);

            viewModel.ScriptBundleNames.Add("views-crm-home-activities");
            viewModel.StylesheetBundleNames.Add("crm-home-activities");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");

            return View(STANDARD_VIEW_NAME, viewModel);
        }

        public ActionResult Agenda()
        {
            this.AppContext.CRM.AuthoriseAccess();

            var viewModel = new StandardViewModel(AppContext, true, true)
            {
                PageTitle = Language.MyAgenda
            };

            var activityCallTypes = this.AppContext.CRM.ActivityCallTypes.GetAll();
            viewModel.KeyValues.Add("activityCallTypes", activityCallTypes);

            var activityTypes = this.AppContext.CRM.ActivityTypes.GetAll();
            viewModel.KeyValues.Add("activityTypes", activityTypes);

            // The Activity customisation configuration is requested with true and no field values,
            // unlike LeadController, which passes false and the lead's values.
            var customisations = this.AppContext.CRM.Customisations.GetCustomisationConfigurationForRelatedEntity("Activity", true, null);
            viewModel.KeyValues.Add("customisations", customisations);

            var statuses = this.AppContext.CRM.ActivityStatuses.GetAll();
            viewModel.KeyValues.Add("activityStatuses", statuses);

            var campaigns = this.AppContext.CRM.Campaigns.GetAll().Select(c => new {id = c.ID, name = c.Name});
            viewModel.KeyValues.Add("campaigns", campaigns);

            var (accessibleOwners, accessibleTeams) =
                GetAccessibleOwnersAndTeams(this.AppContext.CRM.Activities.GetAccessibleOwnerIDs());
            viewModel.KeyValues.Add("accessibleOwners", accessibleOwners);
            viewModel.KeyValues.Add("accessibleTeams", accessibleTeams);

            // Unlike "accessibleOwners", this list covers every user, not only the accessible
            // ones. Each user becomes an {id, label} pair, where id is the global user identifier
            // and label falls back to the username when Name is null.
            var owners = this.AppContext.Master.Users.WithoutAuth_GetAll()
                .Select(u => new {id = this.GlobalIdentifierLookup.ToGlobalId<UserId>(u.ID), label = u.Name ?? u.Username});

            viewModel.KeyValues.Add("owners", owners);

            // The same two configured URLs as on the Accounts page, so agenda items can link out
            // the same way.
            var (crmAccountUrl, crmDashboardUrl) =
                CRMViewModelHelper.GetConfiguredUrlValues(
                    AppContext.Master,
                    this.ApplicationUser,
                    this.Favourites,
                    this.SystemSettings,
                    this.Url);

            viewModel.KeyValues.Add("crmAccountUrl", crmAccountUrl);
            viewModel.KeyValues.Add("crmDashboardUrl", crmDashboardUrl);

            viewModel.ScriptBundleNames.Add("views-crm-home-agenda");
            viewModel.StylesheetBundleNames.Add("crm-home-agenda");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");
            viewModel.BodyClasses.Add("no-padding");

            return View(STANDARD_VIEW_NAME, viewModel);
        }

        public ActionResult Campaigns()
        {
            this.AppContext.CRM.AuthoriseAccess();

            var viewModel = new StandardViewModel(AppContext, true, true)
            {
                PageTitle = Language.Campaigns
            };

            // Owner IDs come from the campaign repository, so the owner filter covers only owners
            // of campaigns the user can reach.
            var (accessibleOwners, accessibleTeams) =
                GetAccessibleOwnersAndTeams(this.AppContext.CRM.Campaigns.GetAccessibleOwnerIDs());
            viewModel.KeyValues.Add("accessibleOwners", accessibleOwners);
            viewModel.KeyValues.Add("accessibleTeams", accessibleTeams);

            viewModel.ScriptBundleNames.Add("views-crm-home-campaigns");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");

            return View(STANDARD_VIEW_NAME, viewModel);
        }

        public ActionResult Contacts()
        {
            this.AppContext.CRM.AuthoriseAccess();

            var viewModel = new StandardViewModel(AppContext, true, true)
            {
                PageTitle = Language.Contacts
            };

            var (accessibleOwners, accessibleTeams) =
                GetAccessibleOwnersAndTeams(this.AppContext.CRM.Contacts.GetAccessibleOwnerIDs());
            viewModel.KeyValues.Add("accessibleOwners", accessibleOwners);
            viewModel.KeyValues.Add("accessibleTeams", accessibleTeams);

            viewModel.ScriptBundleNames.Add("views-crm-home-contacts");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");

            return View(STANDARD_VIEW_NAME, viewModel);
        }

        /// <summary>
        /// /CRM/Home has no page of its own and sends the browser to the Activities page.
        /// </summary>
        public ActionResult Index()
            => RedirectToAction("Activities", "Home", new {area = "CRM"});

        public ActionResult Leads()
        {
            this.AppContext.CRM.AuthoriseAccess();

            var viewModel = new StandardViewModel(AppContext, true, true)
            {
                PageTitle = Language.Leads
            };

            var (accessibleOwners, accessibleTeams) =
                GetAccessibleOwnersAndTeams(this.AppContext.CRM.Leads.GetAccessibleOwnerIDs());
            viewModel.KeyValues.Add("accessibleOwners", accessibleOwners);
            viewModel.KeyValues.Add("accessibleTeams", accessibleTeams);

            viewModel.ScriptBundleNames.Add("views-crm-home-leads");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");

            return View(STANDARD_VIEW_NAME, viewModel);
        }

        public ActionResult Lookup(string phone)
        {
            this.AppContext.CRM.AuthoriseAccess();

            // Null, empty or all-whitespace input is rejected before any normalising or searching.
            if (string.IsNullOrWhiteSpace(phone))
            {
                throw new Exception(Language.Error);
            }

            // Spaces and hyphens are removed, so "01 234-567" becomes "01234567". Stored numbers
            // get the same treatment below before the two are compared.
            phone = phone.Replace(" ", "").Replace("-", "");

            // Either the phone or the mobile number may match. Accounts are searched first, then
            // contacts, then leads, and the first match found redirects to that record's page.
            var account = this.crm.Contacts.FirstOrDefault(c => c.Type == "Account" && (c.Phone.Replace(" ", "").Replace("-", "") == phone || c.Mobile.Replace(" ", "").Replace("-", "") == phone));
            if (account != null)
            {
                return RedirectToAction("Index", "Account", new {area = "CRM", id = account.ID});
            }

            var contact = this.crm.Contacts.FirstOrDefault(c => c.Type == "Contact" && (c.Phone.Replace(" ", "").Replace("-", "") == phone || c.Mobile.Replace(" ", "").Replace("-", "") == phone));
            if (contact != null)
            {
                return RedirectToAction("Index", "Contact", new {area = "CRM", id = contact.ID});
            }

            var lead = this.crm.Contacts.FirstOrDefault(c => c.Type == "Lead" && (c.Phone.Replace(" ", "").Replace("-", "") == phone || c.Mobile.Replace(" ", "").Replace("-", "") == phone));
            if (lead != null)
            {
                return RedirectToAction("Index", "Lead", new {area = "CRM", id = lead.ID});
            }

            // When nothing matches, the user lands on the Activities page instead of seeing an
            // error.
            return RedirectToAction("Activities", "Home", new {area = "CRM"});
        }

        /// <summary>
        /// Filters all users down to the given IDs and projects them twice: into {id, label} owner
        /// choices and into non-empty team names. Both results are deferred LINQ queries that rerun
        /// the filter each time they are enumerated. The team list has one entry for each
        /// accessible owner with a team, so two owners in "North" give "North" twice.
        /// </summary>
        private (IEnumerable<object> accessibleOwners, IEnumerable<string> accessibleTeams) GetAccessibleOwnersAndTeams(IEnumerable<int> accessibleUserIDs)
        {
            var ownersByTeam = this.AppContext.Master.Users.WithoutAuth_GetAll()
                .Where(u => accessibleUserIDs.Contains(u.ID));

            var accessibleOwners = ownersByTeam
                .Select(u => new {id = this.GlobalIdentifierLookup.ToGlobalId<UserId>(u.ID), label = u.Name ?? u.Username});

            var accessibleTeams = ownersByTeam
                .Select(u => u.Team)
                .Where(u => !string.IsNullOrEmpty(u));
            return (accessibleOwners, accessibleTeams);
        }
    }
}
