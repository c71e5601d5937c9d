// Stand-in for Kentor.AuthServices.IdentityProvider: a SAML identity provider's entity id, sign-on address and keys.
// The entity id is held in an object field: Mono's System.IdentityModel has no Metadata.EntityId, and a field of that
// type would stop the class loading at all (Web API's controller scan loads every type in bin).
using System;
using System.Collections.Generic;
using System.IdentityModel.Metadata;
using System.Security.Cryptography.X509Certificates;
using Kentor.AuthServices.Configuration;
using Kentor.AuthServices.WebSso;

namespace Kentor.AuthServices
{
    public class IdentityProvider
    {
        private readonly object _entityId;

        public IdentityProvider(EntityId entityId, SPOptions spOptions)
        {
            _entityId = entityId;
            SpOptions = spOptions;
        }

        public EntityId EntityId => (EntityId)_entityId;

        public SPOptions SpOptions { get; }

        public bool AllowUnsolicitedAuthnResponse { get; set; }

        public Saml2BindingType Binding { get; set; }

        public Uri SingleSignOnServiceUrl { get; set; }

        public ConfiguredAndLoadedSigningKeysCollection SigningKeys { get; } = new ConfiguredAndLoadedSigningKeysCollection();
    }

    public class ConfiguredAndLoadedSigningKeysCollection
    {
        private readonly List<X509Certificate2> _configuredKeys = new List<X509Certificate2>();

        public IEnumerable<X509Certificate2> ConfiguredKeys => _configuredKeys;

        public void AddConfiguredKey(X509Certificate2 certificate)
        {
            _configuredKeys.Add(certificate ?? throw new ArgumentNullException(nameof(certificate)));
        }
    }
}
