/*
 * Turns on Swagger generation for Web API with one document per API version, Internal and Public.
 * ResolveVersionSupportByController decides for each action which documents list it, from a
 * version attribute on the action or its controller. The operation filters enrich each operation,
 * and RootUrl rebuilds the base address from the incoming request.
 */
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Description;
using Dorlavex.Models.Swagger;
using Swashbuckle.Application;
using Swashbuckle.Examples;

namespace Dorlavex
{
    public static class SwaggerConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.EnableSwagger(c =>
            {
                c.MultipleApiVersions(
                    ResolveVersionSupportByController,
                    ConfigureVersionInfo);

                c.OperationFilter<DescriptionOperationFilter>();
                c.OperationFilter<CommonResponsesFilter>();

                c.OperationFilter<ExamplesOperationFilter>();
                c.OperationFilter<ActionDescriptionOperationFilter>();

                // View Response produces
                c.OperationFilter<Produces>();
                c.OperationFilter<Consumes>();

                // For pretty printing
                c.PrettyPrint();

                // Joins the request's scheme and authority with the virtual root minus its
                // trailing slash, so a root of /app/ appends /app and a root of / appends nothing.
                c.RootUrl(req =>
                {
                    var url = req.RequestUri.GetLeftPart(System.UriPartial.Authority);
                    var path = req.GetRequestContext().VirtualPathRoot;
                    return $"{url}{path.TrimEnd('/')}";
                });
            });
        }

        private static void ConfigureVersionInfo(Swashbuckle.Application.VersionInfoBuilder versionConfig)
        {
            versionConfig.Version(SwaggerApiVersion.Internal.ToString(), SwaggerApiVersion.Internal.ToString())
                .Description("Dorlavex API for internal (i.e. application) use.");

            versionConfig.Version(SwaggerApiVersion.Public.ToString(), SwaggerApiVersion.Public.ToString())
                .Description("Public Dorlavex API");
        }

        private static bool ResolveVersionSupportByController(ApiDescription apiDescription, string version)
        {
            var internalVersion = false;
            var publicVersion = false;

            // The cast assumes a reflected action descriptor; attributes are looked up with
            // inheritance on both the controller type and the action method.
            var methodInfo = ((ReflectedHttpActionDescriptor)apiDescription.ActionDescriptor).MethodInfo;

            object[] controllerAttributes = methodInfo.DeclaringType.GetCustomAttributes(typeof(SwaggerDocumentationVersionAttribute), true);
            if (controllerAttributes.Any())
            {
                SwaggerApiVersion apiVersion = (controllerAttributes.Single() as SwaggerDocumentationVersionAttribute).ApiVersion;
                internalVersion = apiVersion.HasFlag(SwaggerApiVersion.Internal);
                publicVersion = apiVersion.HasFlag(SwaggerApiVersion.Public);
            }

            // An action attribute replaces the controller's flags entirely, so a Public controller
            // with an Internal action appears only in Internal; Single throws if more than one
            // attribute is found.
            object[] actionAttributes = methodInfo.GetCustomAttributes(typeof(SwaggerDocumentationVersionAttribute), true);
            if (actionAttributes.Any())
            {
                SwaggerApiVersion apiVersion = (actionAttributes.Single() as SwaggerDocumentationVersionAttribute).ApiVersion;
                internalVersion = apiVersion.HasFlag(SwaggerApiVersion.Internal);
                publicVersion = apiVersion.HasFlag(SwaggerApiVersion.Public);
            }

            // The flags enum lets one action appear in both documents; an action with no attribute
            // at either level, or an unknown version name, is left out.
            if (version == SwaggerApiVersion.Internal.ToString())
                return internalVersion;

            if (version == SwaggerApiVersion.Public.ToString())
                return publicVersion;

            return false;
        }
    }
}
