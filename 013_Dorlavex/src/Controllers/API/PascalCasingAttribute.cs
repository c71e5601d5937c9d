/*
 * Rewrites a JSON response so its property names follow the declared member names, keeping the
 * rest of the serializer settings as they were.
 */
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web.Http.Filters;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Dorlavex.Controllers.API
{
    public class PascalCasingAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            if (actionExecutedContext.Response == null)
            {
                return;
            }
            var objectContent = actionExecutedContext.Response.Content as ObjectContent;
            if (objectContent == null)
            {
                return;
            }

            // Only JSON-formatted object content is rewritten; null responses and any other
            // content are left as they are.
            var jsonFormatter = objectContent.Formatter as JsonMediaTypeFormatter;
            if (jsonFormatter != null)
            {
                // A new settings object built from the formatter's settings gets the default
                // resolver, so the formatter used by other responses keeps its own resolver.
                var jsonFormatterPascal = new JsonMediaTypeFormatter
                {
                    SerializerSettings = new JsonSerializerSettings(jsonFormatter.SerializerSettings)
                };
                jsonFormatterPascal.SerializerSettings.ContractResolver = new DefaultContractResolver();

                actionExecutedContext.Response.Content = new ObjectContent(objectContent.ObjectType, objectContent.Value, jsonFormatterPascal);
            }
        }
    }
}
