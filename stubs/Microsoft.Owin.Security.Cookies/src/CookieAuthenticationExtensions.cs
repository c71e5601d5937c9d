// Stand-in for Microsoft.Owin.Security.Cookies' UseCookieAuthentication and its middleware. A request carrying the
// cookie has its identity put into server.User (Active mode) and readable through AuthenticateAsync; a SignIn of this
// authentication type writes the cookie (claims encrypted and signed with System.Web's MachineKey), a SignOut deletes
// it, a 401 on an Active middleware with a LoginPath is sent there through the provider, and an expired cookie counts
// for nothing. With SlidingExpiration, a cookie past half its time is issued again for its full time. As in Katana, the
// middleware added up to here runs at the Authenticate stage (UseStageMarker).
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Infrastructure;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;

namespace Owin
{
    public static class CookieAuthenticationExtensions
    {
        public static IAppBuilder UseCookieAuthentication(this IAppBuilder app, CookieAuthenticationOptions options)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }
            app.Use(typeof(CookieAuthenticationMiddleware), options ?? throw new ArgumentNullException(nameof(options)));
            return app.UseStageMarker(PipelineStage.Authenticate);
        }
    }
}

namespace Microsoft.Owin.Security.Cookies
{
    public class CookieAuthenticationMiddleware : OwinMiddleware
    {
        private const string AuthenticateKey = "security.Authenticate";

        public CookieAuthenticationMiddleware(OwinMiddleware next, CookieAuthenticationOptions options)
            : base(next)
        {
            Options = options;
            if (string.IsNullOrEmpty(Options.CookieName))
            {
                Options.CookieName = CookieAuthenticationDefaults.CookiePrefix + Options.AuthenticationType;
            }
        }

        public CookieAuthenticationOptions Options { get; }

        private ICookieManager CookieManager => Options.CookieManager ?? new CookieManager();

        public override async Task Invoke(IOwinContext context)
        {
            // Katana passes each ticket it reads through Provider.ValidateIdentity and raises
            // OnResponseSignIn and OnResponseSignOut; this stub calls the provider only for
            // ApplyRedirect.
            var ticket = ReadTicket(context);
            var renew = ticket != null && Options.SlidingExpiration && ticket.Properties.AllowRefresh != false
                && DateTimeOffset.UtcNow - ticket.Properties.IssuedUtc.Value > ticket.Properties.ExpiresUtc.Value - DateTimeOffset.UtcNow;
            if (ticket != null && Options.AuthenticationMode == AuthenticationMode.Active)
            {
                var user = context.Authentication.User;
                context.Authentication.User = user?.Identity == null || !user.Identity.IsAuthenticated
                    ? new ClaimsPrincipal(ticket.Identity)
                    : new ClaimsPrincipal(new[] { ticket.Identity }.Concat(user.Identities));
            }

            var previous = context.Get<Func<string, Task<AuthenticateResult>>>(AuthenticateKey);
            context.Set<Func<string, Task<AuthenticateResult>>>(AuthenticateKey, type =>
                type == Options.AuthenticationType
                    ? Task.FromResult(ticket == null ? null : new AuthenticateResult(ticket.Identity, ticket.Properties, Options.Description))
                    : previous != null ? previous(type) : Task.FromResult<AuthenticateResult>(null));

            // The System.Web host calls back just before the headers go (after the MVC handler ran); elsewhere the
            // response is finished once the rest of the chain returns.
            if (context.Environment.TryGetValue("server.OnSendingHeaders", out var register) && register is Action<Action<object>, object> onSendingHeaders)
            {
                onSendingHeaders(_ => ApplyResponse(context, ticket, renew), null);
                await Next.Invoke(context);
            }
            else
            {
                await Next.Invoke(context);
                ApplyResponse(context, ticket, renew);
            }
        }

        private AuthenticationTicket ReadTicket(IOwinContext context)
        {
            var cookie = CookieManager.GetRequestCookie(context, Options.CookieName);
            var ticket = string.IsNullOrEmpty(cookie) ? null : TicketFormat.Unprotect(cookie, Options.AuthenticationType);
            if (ticket == null || ticket.Properties.ExpiresUtc == null || ticket.Properties.ExpiresUtc.Value < DateTimeOffset.UtcNow)
            {
                return null;
            }
            ticket.Properties.IssuedUtc = ticket.Properties.IssuedUtc ?? ticket.Properties.ExpiresUtc.Value - Options.ExpireTimeSpan;
            return ticket;
        }

        private void ApplyResponse(IOwinContext context, AuthenticationTicket ticket, bool renew)
        {
            var grant = context.Authentication.AuthenticationResponseGrant;
            var identity = grant?.Principal.Identities.FirstOrDefault(i => i.AuthenticationType == Options.AuthenticationType);
            var revoke = context.Authentication.AuthenticationResponseRevoke;
            var signOut = revoke != null && (revoke.AuthenticationTypes == null || revoke.AuthenticationTypes.Length == 0
                ? Options.AuthenticationMode == AuthenticationMode.Active
                : revoke.AuthenticationTypes.Contains(Options.AuthenticationType));
            // A sign-in made on a request to LoginPath only writes the cookie here, whereas Katana
            // also redirects to the ReturnUrl value from the query.
            if (identity != null)
            {
                var properties = grant.Properties;
                var issued = DateTimeOffset.UtcNow;
                WriteCookie(context, new AuthenticationTicket(identity, new AuthenticationProperties(properties.Dictionary)
                {
                    IsPersistent = properties.IsPersistent,
                    AllowRefresh = properties.AllowRefresh,
                    IssuedUtc = issued,
                    ExpiresUtc = properties.ExpiresUtc ?? issued.Add(Options.ExpireTimeSpan),
                    RedirectUri = properties.RedirectUri
                }));
            }
            else if (signOut)
            {
                CookieManager.DeleteCookie(context, Options.CookieName, CookieOptions(context, null));
            }
            else if (renew)
            {
                var properties = ticket.Properties;
                var issued = DateTimeOffset.UtcNow;
                var span = properties.ExpiresUtc.Value - properties.IssuedUtc.Value;
                properties.IssuedUtc = issued;
                properties.ExpiresUtc = issued.Add(span);
                WriteCookie(context, ticket);
            }

            if (context.Response.StatusCode == 401 && Options.LoginPath.HasValue && ChallengeApplies(context))
            {
                var request = context.Request;
                var currentUri = request.PathBase.Value + request.Path.Value + request.QueryString.ToUriComponent();
                // The query name is fixed to ReturnUrl here, whereas Katana takes it from
                // Options.ReturnUrlParameter.
                var loginUri = request.Scheme + Uri.SchemeDelimiter + request.Host.Value + request.PathBase.Value + Options.LoginPath.Value
                    + "?ReturnUrl=" + Uri.EscapeDataString(currentUri);
                Options.Provider.ApplyRedirect(new CookieApplyRedirectContext(context, Options, loginUri));
            }
        }

        private bool ChallengeApplies(IOwinContext context)
        {
            var challenge = context.Authentication.AuthenticationResponseChallenge;
            return challenge == null
                ? Options.AuthenticationMode == AuthenticationMode.Active
                : challenge.AuthenticationTypes == null || challenge.AuthenticationTypes.Length == 0 || challenge.AuthenticationTypes.Contains(Options.AuthenticationType);
        }

        private void WriteCookie(IOwinContext context, AuthenticationTicket ticket)
        {
            var expires = ticket.Properties.IsPersistent ? ticket.Properties.ExpiresUtc.Value.UtcDateTime : (DateTime?)null;
            CookieManager.AppendResponseCookie(context, Options.CookieName, TicketFormat.Protect(ticket, Options.AuthenticationType), CookieOptions(context, expires));
        }

        private CookieOptions CookieOptions(IOwinContext context, DateTime? expires)
        {
            // Path, HttpOnly and Secure are fixed to what Katana uses by default. The CookiePath,
            // CookieDomain, CookieHttpOnly and CookieSecure options that Katana reads do not exist
            // here, and no Domain is set.
            return new CookieOptions
            {
                Path = string.IsNullOrEmpty(context.Request.PathBase.Value) ? "/" : context.Request.PathBase.Value,
                HttpOnly = true,
                Secure = context.Request.IsSecure,
                SameSite = Options.CookieSameSite,
                Expires = expires
            };
        }
    }
}
