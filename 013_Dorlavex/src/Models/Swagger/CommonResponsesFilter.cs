/*
 * Adds a standard set of HTTP responses to each Swashbuckle operation whose controller or action
 * carries a SwaggerCommonResponsesAttribute. Apply gathers candidates into a shared list, calling
 * one generator per status code; each generator decides from the HTTP method and the attribute
 * whether its code applies and which description it gets. AddResponse then copies them into the
 * operation, skipping codes already present, and the responses are finally reordered by key.
 * Forbidden and Unauthorized are added every time, while BadRequest, NoContent, NotFound and OK
 * depend on the method and the settings.
 */
using Shared.Extensions;
using Swashbuckle.Swagger;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Web.Http.Description;

namespace Dorlavex.Models.Swagger
{
    internal class CommonResponsesFilter : IOperationFilter
    {
        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            // Without the attribute on the controller or action, the operation keeps exactly what
            // Swashbuckle generated.
            var commonResponseAttribute =
                apiDescription.GetControllerAndActionAttributes<SwaggerCommonResponsesAttribute>().SingleOrDefault();

            if (commonResponseAttribute == null)
                return;

            // The action's MethodInfo is read only so that GenerateOkResponse can use the return
            // type as the 200 schema.
            var methodInfo = ((System.Web.Http.Controllers.ReflectedHttpActionDescriptor)apiDescription.ActionDescriptor).MethodInfo;

            var responseAttributes = new List<SwaggerResponseAttribute>();

            // Each generator appends at most one status code, and no two generators share a code,
            // so their order here does not change the result; sorting happens afterwards.
            GenerateBadRequestResponse(apiDescription, commonResponseAttribute, responseAttributes);
            GenerateNoContentResponse(apiDescription, commonResponseAttribute, responseAttributes);
            GenerateForbiddenResponse(commonResponseAttribute, responseAttributes);
            GenerateNotFoundResponse(commonResponseAttribute, responseAttributes);
            GenerateOkResponse(apiDescription, commonResponseAttribute, responseAttributes, methodInfo);
            GenerateUnauthorizedResponse(commonResponseAttribute, responseAttributes);

            foreach (var responseAttribute in responseAttributes)
            {
                AddResponse(responseAttribute, operation, schemaRegistry);
            }


            // Rebuilding the dictionary in key order lists responses by status code, e.g. 200,
            // 400, 401, 403, 404, whatever order they were added in.
            operation.responses = operation.responses
                .OrderBy(kv => kv.Key)
                .ToDictionary(kv => kv.Key, kv => kv.Value);
        }

        /// <summary>
        /// Turns one collected attribute into a Response keyed by the text of its status code.
        /// </summary>
        private static void AddResponse(SwaggerResponseAttribute responseAttribute,
            Operation operation, SchemaRegistry schemaRegistry)
        {
            var key = responseAttribute.StatusCode.ToString();

            // An existing response with the same code is kept; the common default never overwrites
            // it.
            if (operation.responses.ContainsKey(key))
                return;

            // A null Description falls back to the inferred status name, and a null Type leaves
            // the schema empty; otherwise the type is registered with the schema registry.
            operation.responses[key] = new Response
            {
                description = responseAttribute.Description ?? InferDescriptionFrom(key),
                schema = ((responseAttribute.Type != null) ? schemaRegistry.GetOrRegister(responseAttribute.Type) : null)
            };
        }

        /// <summary>
        /// BadRequest is never added for GET or when its exclusion flag is set. The description
        /// comes first from BadRequestDescription; failing that, a POST with ModelName "Folder"
        /// gets "Folder creation failed due to a bad request."; otherwise it stays null and
        /// AddResponse infers "BadRequest".
        /// </summary>
        private static void GenerateBadRequestResponse(
            ApiDescription apiDescription, 
            SwaggerCommonResponsesAttribute commonResponseAttribute,
            List<SwaggerResponseAttribute> responseAttributes)
        {
            if (apiDescription.HttpMethod == HttpMethod.Get)
                return;

            if (commonResponseAttribute.ExcludedResponseTypes.HasFlag(
                SwaggerCommonResponsesAttribute.ResponseTypes.BadRequest))
                return;

            var responseAttribute = new SwaggerResponseAttribute(HttpStatusCode.BadRequest);

            if (commonResponseAttribute.BadRequestDescription != null)
            {
                responseAttribute.Description = commonResponseAttribute.BadRequestDescription;
            }
            else if (apiDescription.HttpMethod == HttpMethod.Post && commonResponseAttribute.ModelName != null)
            {
                responseAttribute.Description = $"{commonResponseAttribute.ModelName} creation failed due to a bad request.";
            }

            responseAttributes.Add(responseAttribute);
        }

        /// <summary>
        /// Forbidden is added for every attributed operation, and no exclusion flag covers it.
        /// </summary>
        private static void GenerateForbiddenResponse(
            SwaggerCommonResponsesAttribute commonResponseAttribute,
            List<SwaggerResponseAttribute> responseAttributes)
        {
            var responseAttribute = new SwaggerResponseAttribute(HttpStatusCode.Forbidden)
            {
                Description = "Insufficient permissions."
            };

            responseAttributes.Add(responseAttribute);
        }

        /// <summary>
        /// Only DELETE gets a 204; with ModelName "Folder" it reads "Folder successfully deleted.",
        /// and without a ModelName AddResponse infers "NoContent".
        /// </summary>
        private static void GenerateNoContentResponse(
            ApiDescription apiDescription,
            SwaggerCommonResponsesAttribute commonResponseAttribute,
            List<SwaggerResponseAttribute> responseAttributes)
        {
            if (apiDescription.HttpMethod != HttpMethod.Delete)
                return;

            var responseAttribute = new SwaggerResponseAttribute(HttpStatusCode.NoContent);

            if (commonResponseAttribute.ModelName != null)
            {
                responseAttribute.Description = $"{commonResponseAttribute.ModelName} successfully deleted.";
            }

            responseAttributes.Add(responseAttribute);
        }

        private static void GenerateNotFoundResponse(
            SwaggerCommonResponsesAttribute commonResponseAttribute,
            List<SwaggerResponseAttribute> responseAttributes)
        {
            // The null-conditional and ?? treat a missing list like an empty one, so no 404
            // appears unless at least one entity name was given.
            if ((commonResponseAttribute.PotentialNotFoundEntities?.Count ?? 0) == 0)
                return;

            var responseAttribute = new SwaggerResponseAttribute(HttpStatusCode.NotFound);

            // A single name such as "folder" gives "The folder could not be found."; several names
            // are combined with Join into one sentence.
            responseAttribute.Description =
                (commonResponseAttribute.PotentialNotFoundEntities.Count == 1)
                    ? $"The {commonResponseAttribute.PotentialNotFoundEntities.First()} could not be found."
                    : $"One of the following entities could not be found: {commonResponseAttribute.PotentialNotFoundEntities.Join(", ")}.";

            responseAttributes.Add(responseAttribute);
        }

        private static void GenerateOkResponse(
            ApiDescription apiDescription,
            SwaggerCommonResponsesAttribute commonResponseAttribute,
            List<SwaggerResponseAttribute> responseAttributes,
            MethodInfo methodInfo)
        {
            // DELETE gets no 200, since GenerateNoContentResponse covers it with a 204.
            if (apiDescription.HttpMethod == HttpMethod.Delete)
                return;

            var responseAttribute = new SwaggerResponseAttribute(HttpStatusCode.OK);

            // The description comes first from OkDescription; failing that, with ModelName X, a
            // POST gets "X successfully created." and a PUT gets "X successfully updated.";
            // otherwise it stays null and AddResponse infers "OK".
            if (commonResponseAttribute.OkDescription != null)
            {
                responseAttribute.Description = commonResponseAttribute.OkDescription;
            }
            else if (apiDescription.HttpMethod == HttpMethod.Post && commonResponseAttribute.ModelName != null)
            {
                responseAttribute.Description = $"{commonResponseAttribute.ModelName} successfully created.";
            }
            else if (apiDescription.HttpMethod == HttpMethod.Put && commonResponseAttribute.ModelName != null)
            {
                responseAttribute.Description = $"{commonResponseAttribute.ModelName} successfully updated.";
            }

            var returnType = methodInfo.ReturnType;

            // A void action has no body schema; any other return type, taken exactly as declared,
            // becomes the 200 schema.
            if (returnType != typeof(void))
            {
                responseAttribute.Type = returnType;
            }

            responseAttributes.Add(responseAttribute);
        }

        private static void GenerateUnauthorizedResponse(
            SwaggerCommonResponsesAttribute commonResponseAttribute,
            List<SwaggerResponseAttribute> responseAttributes)
        {
            var responseAttribute = new SwaggerResponseAttribute(HttpStatusCode.Unauthorized)
            {
                Description = "Not authenticated."
            };

            responseAttributes.Add(responseAttribute);
        }

        /// <summary>
        /// Maps a status-code key back to its enum name, e.g. "404" parses to
        /// HttpStatusCode.NotFound and returns "NotFound"; text that does not parse gives null.
        /// </summary>
        private static string InferDescriptionFrom(string statusCode)
        {
            var parsed = Enum.TryParse(statusCode, true, out HttpStatusCode httpStatus);

            if (!parsed)
                return null;

            return httpStatus.ToString();
        }
    }
}
