/*
 * Renders a preview partial view of a posted Parameter for super users only, and passes master and
 * AppContext to the view through ViewBag.
 */
using System.Web;
using System.Web.Mvc;
using Dorlavex.Extensions;
using LanguageResources = Dorlavex.MultiLingual.LanguageResources.Language;
using Dorlavex.Models.Master;
using Dorlavex.Cloud;

namespace Dorlavex.Areas.Administration.Controllers
{
	public class ParameterController : BaseController
	{
		[HttpPost]
		public ActionResult Preview(Parameter parameter)
		{
			AuthoriseIsSuper();
			ViewBag.Master = master;
			ViewBag.AppContext = AppContext;
			return PartialView(parameter);
		}
	}
}
