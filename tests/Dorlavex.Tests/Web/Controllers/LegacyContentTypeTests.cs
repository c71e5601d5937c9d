/*
 * Drives the gate through a private subclass whose constructor gives it a POST request, with a
 * small JSON-text body only when a Content-Type is given. Its Check calls the inherited gate with
 * the one media type that every row of the theory is judged against.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using Dorlavex.Controllers.API;
using Xunit;

namespace Dorlavex.Tests.Web.Controllers
{
    /// <summary>
    /// The legacy API's content-type gate (LegacyBaseApiController.AllowedContentType): a body of
    /// another media type is refused with 415; no Content-Type, or the allowed one with a charset,
    /// passes.
    /// </summary>
    public class LegacyContentTypeTests
    {
        private sealed class Probe : LegacyBaseApiController
        {
            public Probe(string contentType)
            {
                Request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/comments/1");
                // A null content type leaves the request with no body at all, which is the case
                // the gate lets through.
                if (contentType != null)
                {
                    Request.Content = new StringContent("{}");
                    Request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                }
            }

            public void Check() => AllowedContentType("application/json");
        }

        [Theory]
        [InlineData("text/plain", true)]
        [InlineData("application/json", false)]
        [InlineData("application/json; charset=utf-8", false)]
        [InlineData(null, false)]
        public void Only_a_body_of_another_media_type_is_refused(string contentType, bool refused)
        {
            var probe = new Probe(contentType);

            // A refusal surfaces as an HttpResponseException carrying 415, while a pass simply
            // returns.
            if (refused)
                Assert.Equal(HttpStatusCode.UnsupportedMediaType, Assert.Throws<HttpResponseException>(probe.Check).Response.StatusCode);
            else
                probe.Check();
        }
    }
}
