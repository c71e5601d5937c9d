// Stand-in for Kentor.AuthServices.Owin.KentorAuthServicesAuthenticationOptions: the SAML middleware's options, with
// one set of options per organisation configuration id (ConfigOptions). Configuration file sections are not read.
using System.Collections.Generic;
using Kentor.AuthServices.Configuration;
using Microsoft.Owin.Security;

namespace Kentor.AuthServices.Owin
{
    public class KentorAuthServicesAuthenticationOptions : AuthenticationOptions, IOptions
    {
        public KentorAuthServicesAuthenticationOptions(bool loadConfiguration)
            : base("KentorAuthServices")
        {
            AuthenticationMode = AuthenticationMode.Passive;
        }

        public SPOptions SPOptions { get; set; }

        public IdentityProviderDictionary IdentityProviders { get; } = new IdentityProviderDictionary();

        public IDictionary<string, IOptions> ConfigOptions { get; } = new Dictionary<string, IOptions>();

        public string SignInAsAuthenticationType { get; set; }
    }
}
