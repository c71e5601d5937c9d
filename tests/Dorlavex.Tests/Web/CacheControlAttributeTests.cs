/*
 * Checks that the Web API cache-control filter replaces an existing no-store header with a
 * max-age. The max-age is 3600 seconds by default or the given seconds, and a context with no
 * response is left untouched.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Dorlavex.Controllers.API;
using Xunit;

namespace Dorlavex.Tests.Web
{
    public class CacheControlAttributeTests
    {
        private static HttpActionExecutedContext Executed(HttpResponseMessage response)
        {
            // Only the response is set, and an empty action context with a null exception is
            // enough for these cases.
            return new HttpActionExecutedContext(new HttpActionContext(), null) { Response = response };
        }

        [Theory]
        [InlineData(null, 3600)]
        [InlineData(60, 60)]
        public void A_response_is_cacheable_for_the_given_seconds_and_nothing_else(int? seconds, int expected)
        {
            var response = new HttpResponseMessage();
            // NoStore is preset so the test can see that the filter clears it, not merely adds
            // MaxAge.
            response.Headers.CacheControl = new CacheControlHeaderValue { NoStore = true };
            var filter = seconds.HasValue ? new CacheControlAttribute(seconds.Value) : new CacheControlAttribute();

            filter.OnActionExecuted(Executed(response));

            Assert.Equal(TimeSpan.FromSeconds(expected), response.Headers.CacheControl.MaxAge);
            Assert.False(response.Headers.CacheControl.NoStore);
        }

        [Fact]
        public void A_failed_action_without_a_response_is_left_alone()
        {
            // A null response stands for an action that failed before producing one.
            var context = Executed(null);

            new CacheControlAttribute().OnActionExecuted(context);

            Assert.Null(context.Response);
        }
    }
}
