/*
 * Builds the contact page model for the standard view. An existing contact is loaded with its edit
 * permission and parent account, while a new contact takes its parent from accountID. Either way,
 * the model then gets activity statuses and types, contact methods, configured CRM URLs,
 * custom-field configuration, job titles, owners and page assets.
 */
using System.Linq;
using System.Web.Mvc;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Repositories;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.SharedModels;
using Dorlavex.ViewModels;

namespace Dorlavex.Areas.CRM.Controllers
{
	public class ContactController : BaseController
	{
		public ContactController(IAuthorisationRequestor applicationUser, IFavouriteContext favourites, ISystemSettingRepository systemSettings,
			IGlobalIdentifierLookup globalIdentifierLookup)

		{
			ApplicationUser = applicationUser;
			Favourites = favourites;
			SystemSettings = systemSettings;
			GlobalIdentifierLookup = globalIdentifierLookup;
		}

		private IAuthorisationRequestor ApplicationUser { get; }
		private IFavouriteContext Favourites { get; }
		private ISystemSettingRepository SystemSettings { get; }

		private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

		public ActionResult Index(int? id, int? accountID) {
			var model = new StandardViewModel(AppContext, true) {
			};

			Dorlavex.CRM.Models.Contact contact = null;
			Dorlavex.CRM.Models.Account parentAccount = null;
			// A null or 0 id both mean a new contact. A new contact needs accountID, since reading
			// Value on a null nullable throws InvalidOperationException.
			if (id.HasValue && id != 0) {
				contact = AppContext.CRM.Contacts.GetByID(id.Value, true);
				var isEditable = AppContext.CRM.Contacts.CurrentUserCanEdit(id.Value);
				// The parent account comes from the loaded contact's AccountID, so the accountID
				// parameter is ignored when editing.
				parentAccount = AppContext.CRM.Accounts.GetByID(contact.AccountID);
				model.PageTitle = contact.Name;
				model.KeyValues.Add("contact", contact);
				model.KeyValues.Add("isEditable", isEditable);
			} else {
				var accountId = accountID.Value;
				parentAccount = AppContext.CRM.Accounts.GetByID(accountId, false, false);
				model.PageTitle = Language.NewContact;
			}

			var activityStatuses = AppContext.CRM.ActivityStatuses.GetAll();
			model.KeyValues.Add("activityStatuses", activityStatuses);

			var activityTypes = AppContext.CRM.ActivityTypes.GetAll();
			model.KeyValues.Add("activityTypes", activityTypes);

			var contactMethods = AppContext.CRM.ContactMethods.GetAll();
			model.KeyValues.Add("contactMethods", contactMethods);

			// Only the account and dashboard URLs from the helper's result reach the model.
			var crmValues = CRMViewModelHelper.GetConfiguredUrlValues(AppContext.Master, ApplicationUser, Favourites, SystemSettings, Url);
			var crmAccountUrl = crmValues.CrmAccountUrl;
			var crmDashboardUrl = crmValues.CrmDashboardUrl;
			model.KeyValues.Add("crmAccountUrl", crmAccountUrl);
			model.KeyValues.Add("crmDashboardUrl", crmDashboardUrl);

			// For a new contact no custom-field values exist, so null is passed.
			var customisationConfiguration = AppContext.CRM.Customisations.GetCustomisationConfigurationForRelatedEntity("Contact", false, contact?.CustomFieldValues);
			model.KeyValues.Add("customisationConfiguration", customisationConfiguration);

			var jobTitles = AppContext.CRM.JobTitles.GetAll();
			model.KeyValues.Add("jobTitles", jobTitles);

			// Same owner projection as the campaign page: the global user ID is the key, and Name
			// falls back to Username.
			var users = AppContext.Master.Users.WithoutAuth_GetAll().Select(u => new
				{
				Key = GlobalIdentifierLookup.ToGlobalId<UserId>(u.ID),
				Value = u.Name ?? u.Username });
			model.KeyValues.Add("owners", users);

			// Added after both branches, so the view gets a parent account for new and existing
			// contacts alike.
			model.KeyValues.Add("parentAccount", parentAccount);

			model.ScriptBundleNames.Add("views-crm-contact-index");

			model.StylesheetBundleNames.Add("crm-contact-index");

			model.BodyClasses.Add("loading-overlay");
			model.BodyClasses.Add("js-tab-page");

			return View(STANDARD_VIEW_NAME, model);
		}
	}
}
