/*
 * Serves the CRM lead page for an existing lead or a new one. It loads the lead and its edit
 * permission when a non-zero ID is given. It always adds the activity, contact-method and
 * job-title lists, the lead customisation configuration and every user as an owner choice, then
 * renders the shared standard view.
 */
namespace Dorlavex.Areas.CRM.Controllers
{
    using Identity;
    using Dorlavex.CRM.Models;
    using MultiLingual.LanguageResources;
    using System.Linq;
    using System.Web.Mvc;
    using ViewModels;

    public class LeadController : BaseController
    {
        public LeadController(IGlobalIdentifierLookup globalIdentifierLookup)
        {
            this.GlobalIdentifierLookup = globalIdentifierLookup;
        }

        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        public ActionResult Index(int? id)
        {
            var viewModel = new StandardViewModel(AppContext, true, true);
            Lead lead = null;
            if (id.HasValue && id != 0)
            {
                // Null and 0 both mean a new lead; in that case no "lead" or "isEditable" key is
                // added.
                lead = this.AppContext.CRM.Leads.GetByID(id.Value, true, false);
                // Edit rights are checked separately for this lead ID and passed to the page as
                // "isEditable".
                var canEdit = this.AppContext.CRM.Leads.CurrentUserCanEdit(id.Value);
                viewModel.PageTitle = lead.Name;
                viewModel.KeyValues.Add("lead", lead);
                viewModel.KeyValues.Add("isEditable", canEdit);
            }
            else
            {
                viewModel.PageTitle = Language.NewLead;
            }

            var activityStatuses = this.AppContext.CRM.ActivityStatuses.GetAll();
            viewModel.KeyValues.Add("activityStatuses", activityStatuses);

            var activityTypes = this.AppContext.CRM.ActivityTypes.GetAll();
            viewModel.KeyValues.Add("activityTypes", activityTypes);

            var contactMethods = this.AppContext.CRM.ContactMethods.GetAll();
            viewModel.KeyValues.Add("contactMethods", contactMethods);

            // For a new lead, lead?. passes null rather than throwing, so the configuration is
            // built without existing field values.
            var customisations = this.AppContext.CRM.Customisations.GetCustomisationConfigurationForRelatedEntity("Lead", loadAll: false, lead?.CustomFieldValues);
            viewModel.KeyValues.Add("customisationConfiguration", customisations);

            var jobTitles = this.AppContext.CRM.JobTitles.GetAll();
            viewModel.KeyValues.Add("jobTitles", jobTitles);

            // Each user becomes {id, label}, where id is the global user identifier and label
            // falls back to the username when Name is null.
            var owners = this.AppContext.Master.Users.WithoutAuth_GetAll()
                .Select(u => new {id = this.GlobalIdentifierLookup.ToGlobalId<UserId>(u.ID), label = u.Name ?? u.Username});

            viewModel.KeyValues.Add("owners", owners);

            viewModel.ScriptBundleNames.Add("views-crm-lead-index");
            viewModel.StylesheetBundleNames.Add("crm-lead-index");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("js-tab-page");

            return View(STANDARD_VIEW_NAME, viewModel);
        }
    }
}
