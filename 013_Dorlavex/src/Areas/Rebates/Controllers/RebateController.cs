/*
 * Permanently redirects rebate links into the rebates app. Without an id it goes to projectID's
 * new-rule page. Otherwise the rebate is loaded to find its project, so rebate 12 in project 4
 * goes to projects/4/rules/12.
 */
using System.Web;
using System.Web.Mvc;
using Dorlavex.Controllers;

namespace Dorlavex.Areas.Rebates.Controllers
{
    public class RebateController : Base2Controller
    {
        [HttpGet]
        public ActionResult Index(int? id, int? projectID)
        {
            if (!id.HasValue)
            {
                return RedirectPermanent($"~/rebates/app/projects/{projectID}/rules/new");
            }

            var rebate = AppContext.Rebates.Rebate.GetByID(id.Value);
            return RedirectPermanent($"~/rebates/app/projects/{rebate.ProjectID}/rules/{rebate.ID}");
        }
    }
}
