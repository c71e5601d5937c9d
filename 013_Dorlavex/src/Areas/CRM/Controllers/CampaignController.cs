/*
 * Builds the campaign page model. For a non-zero id it loads the campaign and titles the page with
 * its name; otherwise it sets up a new-campaign page. It then adds activity statuses, custom-field
 * configuration, owner choices, and the script, style and body-class names the standard view
 * needs.
 */
using System.Linq;
using System.Web.Mvc;
using Dorlavex.Identity;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.ViewModels;

namespace Dorlavex.Areas.CRM.Controllers
{
	public class CampaignController : BaseController
	{
		public CampaignController(IGlobalIdentifierLookup globalIdentifierLookup) {
			GlobalIdentifierLookup = globalIdentifierLookup;
		}

		private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

		[HttpGet]
		public ActionResult Index(int? id) {
			var model = new StandardViewModel(AppContext, true) {
			};

			Dorlavex.CRM.Models.Campaign campaign = null;
			if (id.HasValue && id != 0) {
				campaign = AppContext.CRM.Campaigns.GetByID(id.Value);
				model.PageTitle = campaign.Name;
				model.KeyValues.Add("campaign", campaign);

			} else {
				model.PageTitle = Language.NewCampaign;
			}

			var activityStatuses = AppContext.CRM.ActivityStatuses.GetAll();
			model.KeyValues.Add("activityStatuses", activityStatuses);

			var customisationConfiguration = AppContext.CRM.Customisations.GetCustomisationConfigurationForRelatedEntity("Campaign", false, campaign?.CustomFieldValues);
			model.KeyValues.Add("customisationConfiguration", customisationConfiguration);

			// Owners pair each user's global ID with their Name, or with Username when Name is
			// null. Select is deferred, so the lookup runs when the list is enumerated.
			var users = AppContext.Master.Users.WithoutAuth_GetAll().Select(u => new
				{
				Key = GlobalIdentifierLookup.ToGlobalId<UserId>(u.ID),
				Value = u.Name ?? u.Username });
			model.KeyValues.Add("owners", users);

			model.ScriptBundleNames.Add("views-crm-campaign-index");

			model.StylesheetBundleNames.Add("crm-campaign-index");

			model.BodyClasses.Add("loading-overlay");
			model.BodyClasses.Add("js-tab-page");

			return View(STANDARD_VIEW_NAME, model);
		}
	}
}
