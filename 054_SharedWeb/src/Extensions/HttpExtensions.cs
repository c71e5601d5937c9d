/*
 * Request helpers shared across the web layer: a per-request nonce cached in HttpContext.Items,
 * Basic authentication parsing, username lookup and subdomain extraction from the Host header.
 * GetUsername falls back to the Basic credentials when the identity has no name. Subdomain cuts
 * off any port and keeps the first dot-separated label.
 */
using Dorlavex.Master.Values;
using System;
using System.Text;
using System.Web;

namespace Shared.Web.Extensions
{
    public static class HttpExtensions
    {
        public static HttpContextWrapper Wrapped(this HttpContext context)
        {
            return new HttpContextWrapper(context);
        }

        public static Nonce GetNonce(this HttpContext context)
        {
            return context.Wrapped().GetNonce();
        }

        public static Nonce GetNonce(this HttpContextBase context)
        {
            // The first call in a request creates the nonce and stores its string; later calls
            // rebuild that same value, so one response carries one nonce.
            if (context.Items.Contains("Nonce"))
            {
                return Nonce.From((string)context.Items["Nonce"]);
            }
            var nonce = Nonce.Create();
            context.Items["Nonce"] = nonce.Value;
            return nonce;
        }

        public static bool TryGetBasicAuthentication(this HttpRequestBase request, out Tuple<string, string> authPair)
        {
            authPair = null;
            var authHeader = request.Headers["Authorization"];
            if (string.IsNullOrWhiteSpace(authHeader))
                return false;

            // The scheme prefix is matched case-insensitively by lowercasing; a header without it
            // is decoded as raw Base64.
            if (authHeader.ToLower().StartsWith("basic ", StringComparison.Ordinal))
                authHeader = authHeader.Substring(6);

            // Decode clientID:clientSecret (clientID: the application this is calling from)
            var encoding = Encoding.UTF8;
            string credentials;
            try
            {
                // Decoded as UTF-8, and invalid Base64 returns false instead of throwing.
                credentials = encoding.GetString(Convert.FromBase64String(authHeader));
            }
            catch (FormatException)
            {
                return false;
            }

            var seperatorIndex = credentials.IndexOf(':');
            // Only the first colon splits, so the password may contain colons: "bob:a:b" gives
            // ("bob", "a:b"). ":secret" (index 0) and text with no colon (-1) both fail.
            if (seperatorIndex < 1)
                return false;

            var username = credentials.Substring(0, seperatorIndex);
            var password = credentials.Substring(seperatorIndex + 1);
            authPair = new Tuple<string, string>(username, password);
            return true;
        }

        public static Tuple<string, string> BasicAuthentication(this HttpRequestBase request)
        {
            Tuple<string, string> authPair;
            // A missing or malformed header becomes a plain Exception.
            if (!request.TryGetBasicAuthentication(out authPair))
                throw new Exception("Request not authorized.");

            return authPair;
        }

        public static string GetUsername(this HttpContextBase httpContext) {
            // Unlike HttpContextUsernameProvider, this throws when User or Identity is null.
            var username = httpContext.User.Identity.Name;
            if (string.IsNullOrWhiteSpace(username) && httpContext.Request.TryGetBasicAuthentication(out var authPair))
                username = authPair.Item1;
            return username;
        }

        public static string Subdomain(this HttpContextBase httpContext)
        {
            var hostHeader = httpContext.Request.Headers["Host"];

            if (!string.IsNullOrEmpty(hostHeader))
            {
                hostHeader = GetHostFromHostHeader(hostHeader);
            }
            else
            {
                hostHeader = httpContext.Request.Url.Host;
            }

            return Subdomain(hostHeader);
        }

        private static string GetHostFromHostHeader(string hostHeader)
        {
            // Workaround for attackers being able to inject headers into the forwarded http request. This means we could arrive to this point with the value
            // of the host header for example as "LocalHost/cloud/forward-test.xx.inner:80"
            // We only want the host of localhost to this method so strip away the rest
            if (hostHeader.IndexOf(":", StringComparison.Ordinal) > 0)
            {
                // Cuts at the first colon past index 0 to drop the port: "tenant.host:443" gives
                // "tenant.host".
                return hostHeader.Substring(0, hostHeader.IndexOf(":", StringComparison.Ordinal));
            }

            return hostHeader;
        }

        private static string Subdomain(string host)
        {
            // "tenant.host" gives "tenant"; a host with no dots, such as "server", is returned
            // whole.
            return host.Split('.')[0];
        }
    }
}
