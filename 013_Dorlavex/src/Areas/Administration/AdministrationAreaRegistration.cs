/*
 * Registers the Administration area's three routes, and ASP.NET routing tries them in the order
 * they are added. Each URL goes to the first pattern it fits.
 */
namespace Dorlavex.Areas.Administration
{
    using System.Web.Mvc;

    public class AdministrationAreaRegistration : AreaRegistration
    {
        public override string AreaName => "Administration";

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // This route has exactly three segments after the area name. A five-segment URL such
            // as "Administration/SyncSource/5/PostSyncAction/3" skips it and falls through to the
            // SyncSource route. A bare "Administration" also fails here, because controller has no
            // default.
            context.MapRoute(
                "Administration_default",
                $"{AreaName}/{{controller}}/{{action}}/{{id}}",
                new { action = "Index", id = UrlParameter.Optional });

            // Everything after "admin/" is captured by the catch-all parameter, so "admin/users/5"
            // reaches AdminApp.Index with subroute "users/5", and plain "admin" gets an empty
            // subroute.
            context.MapRoute(
                "AdminApp",
                "admin/{*subroute}",
                new { controller = "AdminApp", action = "Index", subroute = "" }
            );

            // Add simple url pattern for syncsource post sync callbacks
            context.MapRoute(
                name: "SyncSource_postSyncAction",
                url: $"{AreaName}/SyncSource/{{sourceId}}/PostSyncAction/{{actionId}}",
                defaults: new { controller = "SyncSource", action = "PostSyncAction", sourceId = UrlParameter.Optional, actionId = UrlParameter.Optional }
            );
        }
    }
}
