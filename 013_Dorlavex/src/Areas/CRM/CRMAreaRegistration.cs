/*
 * Registers the CRM area's two routes: an administration route whose controllers are resolved from
 * the Administration sub-namespace, and a default route that fills in Index as the action and
 * carries a controller constraint. The default route's name is kept in a public field so
 * controllers can redirect to it by name.
 */
using Dorlavex.Areas.ControllerConstraints;
using System.Web.Mvc;

namespace Dorlavex.Areas.CRM
{
    public class CRMAreaRegistration : AreaRegistration
    {
        public static string CRM_ADMINISTRATION_ROUTE_NAME = "CrmAdministration";
        public static string CRM_DEFAULT_ROUTE_NAME = "CrmDefault";

        public override string AreaName => "CRM";

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // Mapped first so URLs starting with CRM/Administration match here; the default
            // pattern would otherwise read Administration as a controller name. This route has no
            // default action, so the URL must name one.
            context.MapRoute(
                name: CRM_ADMINISTRATION_ROUTE_NAME,
                url: "CRM/Administration/{controller}/{action}/{id}",
                defaults: new { id = UrlParameter.Optional },
                namespaces: new[] { "Dorlavex.Areas.CRM.Controllers.Administration" }
            );

            context.MapRoute(
                name: CRM_DEFAULT_ROUTE_NAME,
                url: "CRM/{controller}/{action}/{id}",
                defaults: new { action = "Index", id = UrlParameter.Optional },
                constraints: new { noApiConstraint = new NoApiControllerConstraint() },
                namespaces: new[]
                {
                    "Dorlavex.Areas.CRM.Controllers"
                }
            );
        }
    }
}
