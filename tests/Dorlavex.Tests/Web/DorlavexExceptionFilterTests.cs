/*
 * Runs the filter's OnException directly over a context built by Failed, then reads the status of
 * the response it leaves.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Dorlavex.Controllers.API;
using Shared.Exceptions;
using Xunit;

namespace Dorlavex.Tests.Web
{
    public class DorlavexExceptionFilterTests
    {
        private static HttpActionExecutedContext Failed(Exception exception)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/api/databases/1");
            // Responses created from a request look up its configuration, and without one,
            // creating them throws.
            request.SetConfiguration(new HttpConfiguration());
            var actionContext = new HttpActionContext { ControllerContext = new HttpControllerContext { Request = request } };
            return new HttpActionExecutedContext(actionContext, exception);
        }

        /// <summary>
        /// Not found maps to 404, not authorised maps to 403, and any other exception maps to 500.
        /// </summary>
        public static TheoryData<Exception, HttpStatusCode> Exceptions => new TheoryData<Exception, HttpStatusCode>
        {
            { new NotFoundException(typeof(Uri)), HttpStatusCode.NotFound },
            { new NotAuthorisedException(), HttpStatusCode.Forbidden },
            { new InvalidOperationException("boom"), HttpStatusCode.InternalServerError },
        };

        [Theory]
        [MemberData(nameof(Exceptions))]
        public void An_exception_becomes_the_response_of_its_status(Exception exception, HttpStatusCode expected)
        {
            var context = Failed(exception);

            new DorlavexExceptionFilterAttribute().OnException(context);

            Assert.Equal(expected, context.Response.StatusCode);
        }

        [Fact]
        public void An_HttpResponseException_keeps_its_own_response()
        {
            var context = Failed(new HttpResponseException(HttpStatusCode.Conflict));

            new DorlavexExceptionFilterAttribute().OnException(context);

            // The filter sets no response for an HttpResponseException, which already carries one,
            // so the context's response stays null.
            Assert.Null(context.Response);
        }
    }
}
