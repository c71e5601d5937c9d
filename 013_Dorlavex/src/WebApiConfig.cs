/*
 * Configures Web API with global authorization filters, attribute routes, three conventional
 * routes under api, rebates/api and crm/api, JSON formatting, and Autofac resolvers for both Web
 * API and MVC drawn from one shared container. RegisterResponseLogging is kept separate so
 * Application_Start can add LogRouteFilter only when it is enabled.
 */
using System.ComponentModel.Design;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Web.Http;
using Autofac.Integration.Mvc;
using Autofac.Integration.WebApi;
using Dorlavex.Json;

namespace Dorlavex
{
    public class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Web API filters
            config.Filters.Add(new Dorlavex.Security.Filters.DorlavexWebApiAuthoriseFilter());
            config.Filters.Add(new Dorlavex.Security.Filters.RebatesAuthorizationFilter());

            // Web API routes
            config.MapHttpAttributeRoutes();

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            config.Routes.MapHttpRoute(
                name: "RebatesApi",
                routeTemplate: "rebates/api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            config.Routes.MapHttpRoute(
                name: "CRMApi",
                routeTemplate: "crm/api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            config.Formatters.JsonFormatter.SerializerSettings.ContractResolver = new DeltaContractResolver();
            // Adding text/html lets browser requests that accept HTML receive JSON instead of the
            // XML formatter's output.
            config.Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));

            // Autofac
            var container = Dorlavex.App_Start.WebPipelineAndHostedBackgroundServicesSharedContainer.INSTANCE.Container;

            // Web API
            var webApiResolver = new AutofacWebApiDependencyResolver(container);
            // This is set on GlobalConfiguration.Configuration rather than on config; they are the
            // same object when Register runs through GlobalConfiguration.Configure, as
            // Application_Start does.
            GlobalConfiguration.Configuration.DependencyResolver = webApiResolver;

            // MVC Resolver
            var mvcResolver = new AutofacDependencyResolver(container);
            // MVC controllers resolve from the same container, so both stacks share its
            // registrations.
            System.Web.Mvc.DependencyResolver.SetResolver(mvcResolver);
        }

        public static void RegisterResponseLogging(HttpConfiguration config)
        {
            config.Filters.Add(new LogRouteFilter());
        }
    }
}
