/*
 * Serves the CRM customisation editor page. It checks CRM administrator rights, then builds the
 * standard view model either for an existing customisation or for a new one.
 */
using System.Web.Mvc;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.ViewModels;

namespace Dorlavex.Areas.CRM.Controllers.Administration
{
    public class CustomisationController : BaseController
    {
        [HttpGet]
        public ActionResult Index(int? id)
        {
            this.AppContext.CRM.AuthoriseAdministrator();

            var viewModel = new StandardViewModel(AppContext, true, true);
            // Both null and 0 mean a new customisation. With id 7, customisation 7 is loaded, its
            // name becomes the title and it is passed to the page; otherwise only the "new" title
            // is set.
            if (id.HasValue && id != 0)
            {
                var customisation = this.AppContext.CRM.Customisations.GetByID(id.Value);
                viewModel.PageTitle = customisation.Name;
                viewModel.KeyValues.Add("customisation", customisation);
            }
            else
            {
                viewModel.PageTitle = Language.NewCustomisation;
            }

            viewModel.ScriptBundleNames.Add("views-crm-administration-customisation-index");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("js-tab-page");

            return View(STANDARD_VIEW_NAME, viewModel);
        }
    }
}
