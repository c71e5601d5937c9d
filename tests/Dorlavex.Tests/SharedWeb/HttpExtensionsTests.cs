/*
 * Tests request and context extensions for the subdomain, Basic authentication, the username and a
 * per-request nonce. Request overrides only the headers and the URL, and Context overrides only
 * the request, the user and Items, the members these extensions read. Basic builds the base64 of a
 * user:password pair, so each case can vary the scheme prefix put in front of it. Each Context
 * gets its own Items table, so two contexts act as two separate requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security.Principal;
using System.Text;
using System.Web;
using Shared.Web.Extensions;
using Xunit;

namespace Dorlavex.Tests.SharedWeb
{
    public class HttpExtensionsTests
    {
        private sealed class Request : HttpRequestBase
        {
            private readonly NameValueCollection _headers = new NameValueCollection();
            private readonly Uri _url;
            public Request(string url, string host, string authorization)
            {
                _url = new Uri(url);
                // A header is set only when a value is given, so a null host or authorization
                // leaves that header absent instead of empty.
                if (host != null) _headers["Host"] = host;
                if (authorization != null) _headers["Authorization"] = authorization;
            }
            public override NameValueCollection Headers => _headers;
            public override Uri Url => _url;
        }

        private sealed class Context : HttpContextBase
        {
            private readonly HttpRequestBase _request;
            private readonly IPrincipal _user;
            private readonly IDictionary _items = new Hashtable();
            public Context(HttpRequestBase request, string identityName = "")
            {
                _request = request;
                // A GenericIdentity with an empty name is not authenticated, which lets the
                // username test fall through to Basic authentication.
                _user = new GenericPrincipal(new GenericIdentity(identityName), new string[0]);
            }
            public override HttpRequestBase Request => _request;
            /// <summary>
            /// The setter ignores assignment, so the user set in the constructor stays fixed.
            /// </summary>
            public override IPrincipal User { get => _user; set { } }
            public override IDictionary Items => _items;
        }

        private static string Basic(string pair) => Convert.ToBase64String(Encoding.UTF8.GetBytes(pair));

        /// <summary>
        /// The Host header wins over the URL, and its port is dropped. A host with no dot is
        /// returned whole. Without a Host header, the URL's host is used.
        /// </summary>
        [Theory]
        [InlineData("acme.example.com:443", "http://127.0.0.1/", "acme")]
        [InlineData("localhost", "http://127.0.0.1/", "localhost")]
        [InlineData(null, "http://beta.example.com/x", "beta")]
        public void Subdomain_IsTheFirstLabelOfTheHostHeaderOrElseTheUrl(string host, string url, string expected)
        {
            Assert.Equal(expected, new Context(new Request(url, host, null)).Subdomain());
        }

        /// <summary>
        /// The scheme prefix is matched in any case and may be left out. Only the first colon
        /// splits the pair, so a password may contain colons or be empty. An empty user fails, and
        /// so does a pair with no colon.
        /// </summary>
        [Theory]
        [InlineData("Basic ", "user:pa:ss", true, "user", "pa:ss")]
        [InlineData("BASIC ", "user:", true, "user", "")]
        [InlineData("", "user:pw", true, "user", "pw")]
        [InlineData("Basic ", ":pw", false, null, null)]
        [InlineData("Basic ", "nocolon", false, null, null)]
        public void TryGetBasicAuthentication_SplitsAtTheFirstColon(string prefix, string pair, bool ok, string user, string password)
        {
            var request = new Request("http://127.0.0.1/", null, prefix + Basic(pair));

            Assert.Equal(ok, request.TryGetBasicAuthentication(out var authPair));
            // authPair is null on failure, so ?. gives null for both parts in the failing cases.
            Assert.Equal(user, authPair?.Item1);
            Assert.Equal(password, authPair?.Item2);
        }

        /// <summary>
        /// Both a missing header and a value that is not base64 fail. BasicAuthentication then
        /// throws a plain Exception, and Assert.Throws requires exactly that type.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("Basic not*base64")]
        public void TryGetBasicAuthentication_FailsWithoutAValidHeader(string authorization)
        {
            var request = new Request("http://127.0.0.1/", null, authorization);

            Assert.False(request.TryGetBasicAuthentication(out _));
            Assert.Throws<Exception>(() => request.BasicAuthentication());
        }

        [Theory]
        [InlineData("signed.in", "signed.in")]
        [InlineData("", "basic.user")]
        public void GetUsername_PrefersTheIdentityNameOverBasicAuth(string identityName, string expected)
        {
            var request = new Request("http://127.0.0.1/", null, "Basic " + Basic("basic.user:pw"));

            Assert.Equal(expected, new Context(request, identityName).GetUsername());
        }

        [Fact]
        public void GetNonce_IsTheSameWithinARequestAndNewForTheNext()
        {
            var first = new Context(new Request("http://127.0.0.1/", null, null));
            var second = new Context(new Request("http://127.0.0.1/", null, null));

            Assert.False(string.IsNullOrEmpty(first.GetNonce().Value));
            // Repeated calls on one context return the same value, while the second context, with
            // its own Items, gets a different one.
            Assert.Equal(first.GetNonce().Value, first.GetNonce().Value);
            Assert.NotEqual(first.GetNonce().Value, second.GetNonce().Value);
        }
    }
}
