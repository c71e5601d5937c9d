/*
 * Each test builds a fresh pipeline with Chain and runs it over an environment from Request. State
 * passes between requests only in the cookie a test copies from one response into the next
 * request. SignIn runs a pipeline whose last step signs a user in, and returns the application
 * cookie it wrote. Later requests replay that cookie to check sign-in, sign-out, expiry, tampering
 * and sliding renewal. Cookies are read and written through the System.Web context placed in the
 * environment, not through OWIN headers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web;
using Dorlavex.Models.Master;
using Dorlavex.Security;
using Microsoft.AspNet.Identity;
using Microsoft.Owin;
using Microsoft.Owin.Builder;
using Microsoft.Owin.Host.SystemWeb;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;
using Owin;
using Xunit;

namespace Dorlavex.Tests.Web
{
    /// <summary>
    /// The cookie sign-in chain as App_Start/Startup.ConfigureAuth joins it (application cookie, then the passive
    /// external cookie), run over an OWIN environment holding a System.Web context, with the last middleware standing
    /// in for SecurityController.
    /// </summary>
    public class CookieAuthenticationTests
    {
        /// <summary>
        /// With no CookieName set, the application cookie takes this name: the prefix plus its
        /// authentication type.
        /// </summary>
        private const string AppCookie = ".AspNet." + DefaultAuthenticationTypes.ApplicationCookie;

        /// <summary>
        /// When appOptions is given it replaces the default application cookie options; the
        /// external cookie middleware and the final step stay the same either way.
        /// </summary>
        private static Func<IDictionary<string, object>, Task> Chain(Action<IOwinContext> controller, CookieAuthenticationOptions appOptions = null)
        {
            var app = new AppBuilder();
            app.UseCookieAuthentication(appOptions ?? new CookieAuthenticationOptions {
                AuthenticationType = DefaultAuthenticationTypes.ApplicationCookie,
                LoginPath = new PathString("/Security/SignIn"),
                CookieManager = new SystemWebCookieManager(),
                Provider = new CookieAuthenticationProvider { OnApplyRedirect = new ApplyRedirect(new IsCloudy()).Apply },
                CookieSameSite = Microsoft.Owin.SameSiteMode.Lax
            });
            // Identities from external sign-ins default to the external cookie, which is the
            // second middleware.
            app.SetDefaultSignInAsAuthenticationType(DefaultAuthenticationTypes.ExternalCookie);
            // Because this middleware is passive, it reads its cookie only when asked for it by
            // name, as the first test does.
            app.UseCookieAuthentication(new CookieAuthenticationOptions {
                AuthenticationType = DefaultAuthenticationTypes.ExternalCookie,
                AuthenticationMode = AuthenticationMode.Passive,
                CookieName = ".AspNet." + DefaultAuthenticationTypes.ExternalCookie,
                ExpireTimeSpan = TimeSpan.FromMinutes(5),
                CookieManager = new SystemWebCookieManager(),
                CookieSameSite = Microsoft.Owin.SameSiteMode.Lax
            });
            app.Use((context, next) => { controller(context); return next(); });
            return (Func<IDictionary<string, object>, Task>)app.Build(typeof(Func<IDictionary<string, object>, Task>));
        }

        /// <summary>
        /// Pairs a System.Web context for the path with an OWIN context that reaches it through the
        /// HttpContextBase key that SystemWebCookieManager reads.
        /// </summary>
        private static (IOwinContext Owin, HttpContext Http) Request(string path, HttpCookie cookie = null)
        {
            var http = new HttpContext(new HttpRequest("", "http://localhost" + path, ""), new HttpResponse(new StringWriter()));
            if (cookie != null)
            {
                // Only the name and value are copied, as a browser returns them, so expiry and the
                // other attributes are left behind.
                http.Request.Cookies.Add(new HttpCookie(cookie.Name, cookie.Value));
            }
            var owin = new OwinContext();
            // Supplies the request keys the OWIN request reads, including the Host header that
            // absolute redirect URLs are built on.
            owin.Set("owin.RequestScheme", "http").Set("owin.RequestPathBase", "").Set("owin.RequestPath", path).Set("owin.RequestQueryString", "")
                .Set<IDictionary<string, string[]>>("owin.RequestHeaders", new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase) { ["Host"] = new[] { "localhost" } })
                .Set<object>("System.Web.HttpContextBase", new HttpContextWrapper(http));
            return (owin, http);
        }

        /// <summary>
        /// Signs in a non-persistent, refreshable identity and returns the application cookie the
        /// response carries, or null if none was written.
        /// </summary>
        private static async Task<HttpCookie> SignIn(DateTime expiresUtc)
        {
            var signIn = Request("/Security/SignIn");
            await Chain(c => c.Authentication.SignIn(
                new AuthenticationProperties { AllowRefresh = true, IsPersistent = false, ExpiresUtc = expiresUtc },
                new ClaimsIdentity(new[] { new Claim(ClaimTypes.NameIdentifier, "7"), new Claim(ClaimTypes.Name, "anna") }, DefaultAuthenticationTypes.ApplicationCookie)))(signIn.Owin.Environment);
            return ResponseCookie(signIn.Http);
        }

        private static HttpCookie ResponseCookie(HttpContext http) =>
            http.Response.Cookies.AllKeys.Contains(AppCookie) ? http.Response.Cookies[AppCookie] : null;

        [Fact]
        public async Task SignedInCookieSignsLaterRequestsIn_AndSignOutClearsIt()
        {
            var cookie = await SignIn(DateTime.UtcNow.AddMinutes(720));
            Assert.False(string.IsNullOrEmpty(cookie.Value));
            // The value is a protected ticket, so the user's name must not appear in it.
            Assert.DoesNotContain("anna", cookie.Value);

            ClaimsPrincipal user = null;
            AuthenticateResult external = null;
            var next = Request("/Home", cookie);
            await Chain(c => { user = c.Authentication.User; external = c.Authentication.AuthenticateAsync(DefaultAuthenticationTypes.ExternalCookie).Result; })(next.Owin.Environment);
            Assert.True(user.Identity.IsAuthenticated);
            Assert.Equal("anna", user.Identity.Name);
            Assert.Equal("7", user.FindFirst(ClaimTypes.NameIdentifier).Value);
            // No external cookie was sent, so asking the passive middleware for it by name gives
            // null.
            Assert.Null(external);

            var signOut = Request("/Security/SignOut", cookie);
            await Chain(c => c.Authentication.SignOut(DefaultAuthenticationTypes.ApplicationCookie, DefaultAuthenticationTypes.ExternalCookie))(signOut.Owin.Environment);
            var cleared = ResponseCookie(signOut.Http);
            // Sign-out answers with the same cookie, emptied and dated in the past.
            Assert.Equal("", cleared.Value);
            Assert.True(cleared.Expires < DateTime.UtcNow);
        }

        [Theory]
        [InlineData(-1, false)]
        [InlineData(720, true)]
        public async Task ExpiredOrTamperedCookieSignsNobodyIn(int minutes, bool tamper)
        {
            var cookie = await SignIn(DateTime.UtcNow.AddMinutes(minutes));
            if (tamper)
            {
                var chars = cookie.Value.ToCharArray();
                // Swaps the middle character for A, or for B if it already was A. The value
                // therefore always changes, and the ticket no longer unprotects.
                chars[chars.Length / 2] = chars[chars.Length / 2] == 'A' ? 'B' : 'A';
                cookie.Value = new string(chars);
            }
            ClaimsPrincipal user = null;
            var next = Request("/Home", cookie);
            await Chain(c => user = c.Authentication.User)(next.Owin.Environment);
            Assert.False(user?.Identity?.IsAuthenticated ?? false);
        }

        [Fact]
        public async Task SlidingExpiration_ReissuesACookiePastHalfItsTime()
        {
            // This is a 3-second ticket with sliding renewal: a request made at once is well under
            // half its time, so it gets no new cookie.
            var cookie = await SignIn(DateTime.UtcNow.AddSeconds(3));
            var early = Request("/Home", cookie);
            await Chain(c => { })(early.Owin.Environment);
            Assert.Null(ResponseCookie(early.Http));

            // After 1.8 seconds, more than half of the 3 seconds (1.5) has passed, so the next
            // request gets a reissued cookie with a new value.
            await Task.Delay(TimeSpan.FromSeconds(1.8));
            var late = Request("/Home", cookie);
            await Chain(c => { })(late.Owin.Environment);
            Assert.NotEqual(cookie.Value, ResponseCookie(late.Http).Value);
        }

        [Fact]
        public async Task UnauthorisedPageIsSentToTheLoginPath()
        {
            var request = Request("/Query/Index");
            await Chain(c => c.Response.StatusCode = 401)(request.Owin.Environment);
            Assert.Equal(302, request.Owin.Response.StatusCode);
            Assert.Equal("http://localhost/Security/SignIn?ReturnUrl=" + Uri.EscapeDataString("/Query/Index"), request.Owin.Response.Headers["Location"]);
        }
    }
}
