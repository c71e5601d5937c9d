/*
 * Action filter that runs after an action and re-wraps its JSON object response. The new formatter
 * uses the contract resolver from StandardJsonSerializerSettings but keeps every other setting of
 * the original formatter. A response that is missing, whose content is not ObjectContent, or whose
 * formatter is not JSON is left unchanged.
 */
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web.Http.Filters;
using Newtonsoft.Json;
using Dorlavex.Json;

namespace Dorlavex.Controllers.API.Serialisation
{
    public class DefaultWebApiNamingStrategyWithoutDictionaryKeyProcessingAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            if (actionExecutedContext.Response == null)
            {
                return;
            }

            if (!(actionExecutedContext.Response.Content is ObjectContent content))
            {
                return;
            }

            if (content.Formatter is JsonMediaTypeFormatter jsonMediaTypeFormatter)
            {
                // A new formatter is built from a copy of the settings, so the original
                // formatter's settings are not modified.
                var newFormatter = new JsonMediaTypeFormatter
                {
                    SerializerSettings = new JsonSerializerSettings(jsonMediaTypeFormatter.SerializerSettings)
                    {
                        ContractResolver = StandardJsonSerializerSettings.Settings.ContractResolver
                    }
                };

                // The value and its declared type are kept, and only the formatter is replaced.
                actionExecutedContext.Response.Content = new ObjectContent(
                    content.ObjectType,
                    content.Value,
                    newFormatter);
            }
        }
    }
}
