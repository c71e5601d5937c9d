/*
 * Action result that serializes any object with StandardJsonSerializerSettings into a UTF-8
 * application/json response with status 200. Serialization happens synchronously inside
 * ExecuteAsync, and the cancellation token is never checked.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Newtonsoft.Json;
using Dorlavex.Json;

namespace Dorlavex.Controllers.API.Serialisation
{
    public class StandardJsonResult : IHttpActionResult
    {
        public StandardJsonResult(object content)
        {
            Content = content;
        }

        object Content { get; }

        public Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            var response = new HttpResponseMessage(HttpStatusCode.OK);

            using (var writer = new StringWriter())
            {
                // The whole body is built in memory as one string before it is wrapped in the
                // response.
                JsonSerializer.Create(StandardJsonSerializerSettings.Settings).Serialize(writer, Content);
                response.Content = new StringContent(writer.ToString(), Encoding.UTF8, "application/json");
            }

            return Task.FromResult(response);
        }
    }
}
