/*
 * Renders the CRM activity page, either for an existing activity or for a new activity of a given
 * type. An existing activity supplies its own type and parent. A new one needs a type by ID or by
 * name, and the action throws NotValidException if neither is given. When a parent or contact ID
 * is known, that record's contact metadata is added. The page then gets the custom field
 * configuration, campaigns, statuses, call types, owners and the configured CRM links through the
 * view model's key values.
 */
using Dorlavex.Controllers;
using Dorlavex.MultiLingual;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using System.Linq;
using System.Web.Mvc;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Repositories;
using LanguageResources = Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Areas.CRM.Controllers
{
    public class ActivityController : BaseController
    {
        public ActivityController(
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

        private IAuthorisationRequestor ApplicationUser { get; }
        private IFavouriteContext Favourites { get; }
        private ISystemSettingRepository SystemSettings { get; }
        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        public ActionResult Index(int? id, int? parentID, int? typeID, int? contactID, string type)
        {
            var viewModel = new Dorlavex.ViewModels.StandardViewModel(AppContext, true, true, false);
            Dorlavex.CRM.Models.Activity activity = null;
            Dorlavex.CRM.Models.ActivityType actType;

            // An id of 0 counts as no id, so it goes down the new-activity path and needs typeID
            // or type.
            if (id != null && id != 0)
            {
                activity = AppContext.CRM.Activities.GetByID(id.Value);
                var isEditable = AppContext.CRM.Activities.CurrentUserCanEdit(id.Value);
                actType = AppContext.CRM.ActivityTypes.GetByID(activity.TypeID);
                viewModel.PageTitle = activity.Subject;

                viewModel.KeyValues.Add("activity", activity);
                viewModel.KeyValues.Add("isEditable", isEditable);
                // Replaces any parentID from the query string with the saved activity's parent, so
                // the parent lookup below follows the stored relation.
                parentID = activity.ParentID;
            }
            else
            {
                if (typeID == null && string.IsNullOrWhiteSpace(type))
                {
                    throw new NotValidException();
                }

                // typeID takes precedence when both are given. When type is null, the check above
                // ensures typeID has a value. For example, typeID=3 with type=Call loads type 3,
                // while typeID missing with type=Call loads by name.
                actType = (type == null || typeID != null)
                    ? AppContext.CRM.ActivityTypes.GetByID(typeID.Value)
                    : AppContext.CRM.ActivityTypes.GetByName(type);
                viewModel.PageTitle = LanguageResources.Language.New + " " + actType.Name;
            }

            viewModel.KeyValues.Add("activityType", actType);

            if (parentID != null || contactID != null)
            {
                // parentID takes precedence over contactID. For example, parentID=5 with
                // contactID=9 looks up 5. If the saved activity has no parent, the contactID from
                // the query is used.
                var parentContact = AppContext.CRM.Activities.GetParentContactMetadata(parentID ?? contactID.Value);
                viewModel.KeyValues.Add("parentInfo", parentContact);
            }

            // activity is null for a new activity, so null is passed as the custom field values.
            var customisationConfig = AppContext.CRM.Customisations.GetCustomisationConfigurationForRelatedEntity(Constants.RelatedEntityTypes.Activity, false, activity?.CustomFieldValues);
            viewModel.KeyValues.Add("customisationConfiguration", customisationConfig);

            var campaigns = AppContext.CRM.Campaigns.GetAll()
                .Select(c => new { id = c.ID, name = c.Name });

            viewModel.KeyValues.Add("campaigns", campaigns);

            var activityStatuses = AppContext.CRM.ActivityStatuses.GetAll();
            viewModel.KeyValues.Add("activityStatuses", activityStatuses);

            var activityCallTypes = AppContext.CRM.ActivityCallTypes.GetAll();
            viewModel.KeyValues.Add("activityCallTypes", activityCallTypes);

            // The same owner list as the account page: global IDs, with Username used when Name is
            // null.
            var owners = AppContext.Master.Users.WithoutAuth_GetAll()
                .Select(u => new { id = GlobalIdentifierLookup.ToGlobalId<UserId>(u.ID), name = u.Name ?? u.Username });

            viewModel.KeyValues.Add("owners", owners);

            var (crmAccountUrl, crmDashboardUrl) = CRMViewModelHelper.GetConfiguredUrlValues(
                AppContext.Master,
                currentUser: ApplicationUser,
                favourites: Favourites,
                systemSettings: SystemSettings,
                Url);

            viewModel.KeyValues.Add("crmAccountUrl", (object)crmAccountUrl); 
            viewModel.KeyValues.Add("crmDashboardUrl", (object)crmDashboardUrl);

            viewModel.ScriptBundleNames.Add("views-crm-activity-index");
            viewModel.StylesheetBundleNames.Add("crm-activity-index");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("js-tab-page");

            return View(STANDARD_VIEW_NAME, viewModel);
        }
    }
}
