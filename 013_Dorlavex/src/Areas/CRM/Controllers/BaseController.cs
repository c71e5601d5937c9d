/*
 * Gives the CRM area controllers a per-request crm context, set in Initialize before the base
 * initialisation runs, plus a shared icon map and a helper that serialises exception results.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Script.Serialization;
using Dorlavex.Controllers;
using Dorlavex.Models.CRM;

namespace Dorlavex.Areas.CRM.Controllers
{
	public class BaseController : Base2Controller
	{
		//PROPERTIES
		//================================================================================================================================================================

		protected DorlavexCRM crm { get; private set; }


		/// <summary>
		/// Maps record and activity type names to icon names. Several types share an icon, such as
		/// Task and Activity, and keys match case-sensitively.
		/// </summary>
		public static Dictionary<string, string> Icons = new Dictionary<string, string> {
			{ "Account", "account" },
			{ "Contact", "contact" },
			{ "Lead", "user" },
			{ "Activity", "task" },
			{ "Campaign", "campaign" },
			{ "Business Note", "note" },
			{ "Phone Log", "phone2" },
			{ "Task", "task" },
			{ "Meeting", "calendar" },
			{ "Appointment", "calendar" },
			{ "Email", "email" },
			{ "User", "share" }
		};

		// METHODS
		//================================================================================================================================================================

		public string ExceptionResultJSON(System.Exception exception, JavaScriptSerializer serializer) {
			return serializer.Serialize(ExceptionResult(exception));
		}
		
		/// <summary>
		/// Binds crm to the current HTTP context before base initialisation, so actions can use it.
		/// </summary>
		protected override void Initialize(RequestContext requestContext) {
			crm = DorlavexCRM.Instance(requestContext.HttpContext);

			base.Initialize(requestContext);
		}
	}
}
