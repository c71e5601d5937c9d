namespace Dorlavex.Areas.Rebates
{
    using ControllerConstraints;
    using System;
    using System.Web.Mvc;

    /// <summary>
    /// An <see cref="AreaRegistration"/> class for the website's Rebates application
    /// that ensures routes in this area run before the default API and Web controller routes.
    /// </summary>
    public class RebatesAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "Rebates";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // Mapped before the default route so any path under rebates/app, however many
            // segments, goes to AppController.Index and is not read as controller and action.
            context.MapRoute("Rebates_app", "rebates/app/{*url}", new { controller = "App", action = nameof(Controllers.AppController.Index) });
            // NoApiControllerConstraint limits which controller values this pattern can take; the
            // action defaults to Index.
            context.MapRoute("Rebates_default", "Rebates/{controller}/{action}/{id}",
                new { action = nameof(Controllers.HomeController.Index), id = UrlParameter.Optional }, // Parameter defaults
                new { controller = new NoApiControllerConstraint() } // Parameter constraints
            );
        }
    }
}
