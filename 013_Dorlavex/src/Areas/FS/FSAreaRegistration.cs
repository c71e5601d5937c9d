/*
 * Sends any path under fs/ to HomeController.Index in the fs area, and captures the rest of the
 * path in a catch-all url value.
 */
using System.Web.Mvc;

namespace Dorlavex.Areas.FS
{
    public class FSAreaRegistration : AreaRegistration 
    {
        public override string AreaName => "fs";

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                name: "fs",
                url: "fs/{*url}",
                defaults: new { controller = "Home", action = "Index" }
            );
        }
    }
}
