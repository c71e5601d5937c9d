/*
 * A Web API action result that answers with HTTP 401 Unauthorized, carrying the given reason
 * phrase and linked to the originating request. The response is built synchronously and returned
 * as an already-completed task.
 */
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace Dorlavex.Security.Filters
{
  public class AuthenticationFailureResult : IHttpActionResult
  {
    public AuthenticationFailureResult(string reasonPhrase, HttpRequestMessage request)
    {
      ReasonPhrase = reasonPhrase;
      Request = request;
    }

    public string ReasonPhrase { get; private set; }

    public HttpRequestMessage Request { get; private set; }

    public Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
    {
      return Task.FromResult(Execute());
    }

    private HttpResponseMessage Execute()
    {
      return new HttpResponseMessage(HttpStatusCode.Unauthorized)
      {
        RequestMessage = Request,
        ReasonPhrase = ReasonPhrase
      };
    }
  }
}
