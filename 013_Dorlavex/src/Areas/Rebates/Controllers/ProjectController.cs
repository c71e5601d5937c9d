/*
 * Permanently redirects a project ID to its rebates app page, so 7 goes to
 * ~/rebates/app/projects/7.
 */
using System.Web;
using System.Web.Mvc;
using Dorlavex.Controllers;

namespace Dorlavex.Areas.Rebates.Controllers
{
    public class ProjectController : Base2Controller
    {
        public ActionResult Index(int id)
        {
            return RedirectPermanent($"~/rebates/app/projects/{id}");
        }
    }
}
