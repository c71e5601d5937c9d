/*
 * Sends the rebates home and seasonal calendar actions to the rebates app with permanent
 * redirects. Index targets AppController.Index in this area.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Dorlavex.Controllers;

namespace Dorlavex.Areas.Rebates.Controllers
{
    public class HomeController : Base2Controller
    {
        public ActionResult Index()
        {
            return RedirectToActionPermanent("Index", "App");
        }

        public ActionResult SeasonalCalendars()
        {
            return RedirectPermanent("~/rebates/app/seasonalCalendars");
        }
    }
}
