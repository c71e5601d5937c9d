// Stand-in for Swashbuckle.Core: builds one API version's Swagger 2.0 document from the API explorer's descriptions,
// applies the response attributes and the configured operation filters, and returns it as JSON.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using Newtonsoft.Json;
using Swashbuckle.Swagger;
using Swashbuckle.Swagger.Annotations;

namespace Swashbuckle.Application
{
    public class SwaggerDocsHandler : HttpMessageHandler
    {
        private readonly HttpConfiguration _httpConfig;
        private readonly SwaggerDocsConfig _config;

        public SwaggerDocsHandler(HttpConfiguration httpConfig, SwaggerDocsConfig config)
        {
            _httpConfig = httpConfig;
            _config = config;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var version = request.GetRouteData().Values["apiVersion"] as string;
            if (version == null || !_config.VersionInfo.Versions.TryGetValue(version, out var info))
            {
                return Task.FromResult(request.CreateResponse(HttpStatusCode.NotFound));
            }

            var registry = new SchemaRegistry();
            var paths = new SortedDictionary<string, IDictionary<string, Operation>>(StringComparer.OrdinalIgnoreCase);
            foreach (var description in _httpConfig.Services.GetApiExplorer().ApiDescriptions.Where(d => _config.VersionSupportResolver(d, version)))
            {
                var path = "/" + description.RelativePath.Split('?')[0];
                if (!paths.TryGetValue(path, out var item))
                {
                    paths[path] = item = new SortedDictionary<string, Operation>();
                }
                // A later action on the same path and HTTP method silently replaces the earlier
                // one here, whereas Swashbuckle throws on such a conflict unless
                // ResolveConflictingActions is configured.
                item[description.HttpMethod.Method.ToLowerInvariant()] = CreateOperation(description, registry);
            }

            var rootUri = new Uri(_config.RootUrlResolver(request));
            var document = new
            {
                swagger = "2.0",
                info,
                host = rootUri.Authority,
                basePath = rootUri.AbsolutePath,
                schemes = new[] { rootUri.Scheme },
                paths,
                definitions = registry.Definitions,
            };
            var json = JsonConvert.SerializeObject(document, _config.Indented ? Formatting.Indented : Formatting.None,
                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json"),
            });
        }

        /// <summary>
        /// Sets no parameters or deprecated flag, unlike Swashbuckle, which builds them from the
        /// description's parameters and the action's Obsolete attribute.
        /// </summary>
        private Operation CreateOperation(ApiDescription description, SchemaRegistry registry)
        {
            var controllerName = description.ActionDescriptor.ControllerDescriptor.ControllerName;
            var operation = new Operation
            {
                tags = new List<string> { controllerName },
                operationId = controllerName + "_" + description.ActionDescriptor.ActionName,
                consumes = description.SupportedRequestBodyFormatters.SelectMany(f => f.SupportedMediaTypes).Select(m => m.MediaType).Distinct().ToList(),
                produces = description.SupportedResponseFormatters.SelectMany(f => f.SupportedMediaTypes).Select(m => m.MediaType).Distinct().ToList(),
                responses = new Dictionary<string, Response>(),
            };

            if (!description.GetControllerAndActionAttributes<SwaggerResponseRemoveDefaultsAttribute>().Any())
            {
                var responseType = description.ResponseDescription.ResponseType ?? description.ResponseDescription.DeclaredType;
                if (responseType == null || responseType == typeof(void))
                {
                    operation.responses["204"] = new Response { description = "No Content" };
                }
                else
                {
                    operation.responses["200"] = new Response { description = "OK", schema = registry.GetOrRegister(responseType) };
                }
            }

            foreach (var attribute in description.GetControllerAndActionAttributes<SwaggerResponseAttribute>())
            {
                operation.responses[attribute.StatusCode.ToString()] = new Response
                {
                    description = attribute.Description ?? ((HttpStatusCode)attribute.StatusCode).ToString(),
                    schema = attribute.Type != null ? registry.GetOrRegister(attribute.Type) : null,
                };
            }

            foreach (var filter in _config.OperationFilters)
            {
                filter.Apply(operation, registry, description);
            }
            return operation;
        }
    }
}
