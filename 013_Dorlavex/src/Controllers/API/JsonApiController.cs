/*
 * Runs the normal Web API pipeline, then makes every response declare application/json, adding an
 * empty body when the action returned no content.
 */
using Shared.Web.ActionFilters;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;

namespace Dorlavex.Controllers.API
{
    [DorlavexExceptionFilter]
    [OperationNaming]
    public class JsonApiController : ApiController
    {
        public override async Task<HttpResponseMessage> ExecuteAsync(HttpControllerContext controllerContext, CancellationToken cancellationToken)
        {
            var response = await base.ExecuteAsync(controllerContext, cancellationToken);

            if (response.Content == null)
            {
                // Content headers live on the content object, so a zero-length body has to exist
                // before its type can be set.
                response.Content = new ByteArrayContent(new byte[] { }, 0, 0);
            }
            response.Content.Headers.ContentType = s_contentType;

            return response;
        }

        private static readonly MediaTypeHeaderValue s_contentType = MediaTypeHeaderValue.Parse("application/json");
    }
}
