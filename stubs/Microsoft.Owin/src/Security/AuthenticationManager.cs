// Stand-in for Microsoft.Owin.Security.IAuthenticationManager: records sign-in, sign-out and challenge requests in
// the OWIN environment for the authentication middlewares, and asks them for identities.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Microsoft.Owin.Security
{
    public interface IAuthenticationManager
    {
        ClaimsPrincipal User { get; set; }

        AuthenticationResponseGrant AuthenticationResponseGrant { get; set; }

        AuthenticationResponseRevoke AuthenticationResponseRevoke { get; set; }

        AuthenticationResponseChallenge AuthenticationResponseChallenge { get; set; }

        Task<AuthenticateResult> AuthenticateAsync(string authenticationType);

        void SignIn(params ClaimsIdentity[] identities);

        void SignIn(AuthenticationProperties properties, params ClaimsIdentity[] identities);

        void SignOut(params string[] authenticationTypes);

        void Challenge(AuthenticationProperties properties, params string[] authenticationTypes);

        void Challenge(params string[] authenticationTypes);
    }

    internal class AuthenticationManager : IAuthenticationManager
    {
        private readonly IOwinContext _context;

        public AuthenticationManager(IOwinContext context)
        {
            _context = context;
        }

        public ClaimsPrincipal User
        {
            get => _context.Get<object>("server.User") as ClaimsPrincipal;
            set => _context.Set<object>("server.User", value);
        }

        public AuthenticationResponseGrant AuthenticationResponseGrant
        {
            get => _context.Get<AuthenticationResponseGrant>("security.SignIn");
            set => _context.Set("security.SignIn", value);
        }

        public AuthenticationResponseRevoke AuthenticationResponseRevoke
        {
            get => _context.Get<AuthenticationResponseRevoke>("security.SignOut");
            set => _context.Set("security.SignOut", value);
        }

        public AuthenticationResponseChallenge AuthenticationResponseChallenge
        {
            get => _context.Get<AuthenticationResponseChallenge>("security.Challenge");
            set => _context.Set("security.Challenge", value);
        }

        // Identities come from the authentication middlewares of the chain: each one that ran put its reader into
        // the environment's "security.Authenticate" entry (chained); none, or none of that type, gives no result.
        public Task<AuthenticateResult> AuthenticateAsync(string authenticationType)
        {
            // In this stub the "security.Authenticate" entry must be a Func<string,
            // Task<AuthenticateResult>>; Microsoft.Owin's entry is the OWIN delegate over a type
            // array and a callback, which Get here skips, giving null.
            var authenticate = _context.Get<Func<string, Task<AuthenticateResult>>>("security.Authenticate");
            return authenticate != null ? authenticate(authenticationType) : Task.FromResult<AuthenticateResult>(null);
        }

        public void SignIn(params ClaimsIdentity[] identities)
        {
            SignIn(new AuthenticationProperties(), identities);
        }

        public void SignIn(AuthenticationProperties properties, params ClaimsIdentity[] identities)
        {
            // This stub drops any pending sign-out and replaces any pending grant; Microsoft.Owin
            // removes only the sign-out types matching the new identities and merges those
            // identities into an existing grant.
            AuthenticationResponseRevoke = null;
            AuthenticationResponseGrant = new AuthenticationResponseGrant(new ClaimsPrincipal(identities), properties ?? new AuthenticationProperties());
        }

        public void SignOut(params string[] authenticationTypes)
        {
            // Here the whole pending grant is dropped and an earlier revoke replaced;
            // Microsoft.Owin removes only identities of the signed-out types and adds the types to
            // an earlier revoke.
            AuthenticationResponseGrant = null;
            AuthenticationResponseRevoke = new AuthenticationResponseRevoke(authenticationTypes);
        }

        public void Challenge(AuthenticationProperties properties, params string[] authenticationTypes)
        {
            _context.Response.StatusCode = 401;
            AuthenticationResponseChallenge = new AuthenticationResponseChallenge(authenticationTypes, properties ?? new AuthenticationProperties());
        }

        public void Challenge(params string[] authenticationTypes)
        {
            Challenge(new AuthenticationProperties(), authenticationTypes);
        }
    }

    public class AuthenticateResult
    {
        public AuthenticateResult(System.Security.Principal.IIdentity identity, AuthenticationProperties properties, AuthenticationDescription description)
        {
            Identity = identity as ClaimsIdentity ?? new ClaimsIdentity(identity);
            Properties = properties;
            Description = description;
        }

        public ClaimsIdentity Identity { get; }

        public AuthenticationProperties Properties { get; }

        public AuthenticationDescription Description { get; }
    }

    public class AuthenticationDescription
    {
        public AuthenticationDescription()
        {
            Properties = new Dictionary<string, object>();
        }

        public IDictionary<string, object> Properties { get; }

        public string AuthenticationType
        {
            get => Properties.TryGetValue("AuthenticationType", out var value) ? value as string : null;
            set => Properties["AuthenticationType"] = value;
        }
    }

    public class AuthenticationResponseGrant
    {
        public AuthenticationResponseGrant(ClaimsPrincipal principal, AuthenticationProperties properties)
        {
            Principal = principal;
            Properties = properties;
        }

        public ClaimsPrincipal Principal { get; }

        public ClaimsIdentity Identity => Principal.Identities.FirstOrDefault();

        public AuthenticationProperties Properties { get; }
    }

    public class AuthenticationResponseRevoke
    {
        public AuthenticationResponseRevoke(string[] authenticationTypes)
        {
            AuthenticationTypes = authenticationTypes;
        }

        public string[] AuthenticationTypes { get; }
    }

    public class AuthenticationResponseChallenge
    {
        public AuthenticationResponseChallenge(string[] authenticationTypes, AuthenticationProperties properties)
        {
            AuthenticationTypes = authenticationTypes;
            Properties = properties;
        }

        public string[] AuthenticationTypes { get; }

        public AuthenticationProperties Properties { get; }
    }
}
