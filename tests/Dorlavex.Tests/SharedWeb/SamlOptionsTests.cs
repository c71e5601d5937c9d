/*
 * Checks the shared SAML options manager on this runtime: its service-provider options exist once
 * the instance is built, and adding an identity provider to an existing organisation under a new
 * entity ID drops the one configured before.
 */
using System;
using Kentor.AuthServices.Configuration;
using Shared.Web.Security;
using Xunit;

namespace Dorlavex.Tests.SharedWeb
{
    public class SamlOptionsTests
    {
        [Fact]
        public void The_SAML_service_provider_options_are_built_at_start_under_this_runtime()
        {
            var options = AuthServicesOptionsManager.Instance.AuthServicesMiddlewareOptions;

            Assert.NotNull(options.SPOptions.EntityId);
            Assert.NotEmpty(options.SPOptions.Organization.Names);
        }

        // The stand-in's EntityId that AddOrReplaceIdentityProvider takes; the framework's System.IdentityModel, which the
        // tests also reference, declares a type of the same name.
        private static dynamic EntityId(string id) =>
            Activator.CreateInstance(typeof(IdentityProviderDictionary).GetMethod(nameof(IdentityProviderDictionary.Remove)).GetParameters()[0].ParameterType, id);

        [Fact]
        public void A_changed_identity_provider_entity_ID_replaces_the_provider_configured_before()
        {
            const string org = "https://replace.example";
            var manager = AuthServicesOptionsManager.Instance;
            var sso = new Uri("https://idp.example/sso");
            // Same organisation and single sign-on address both times; only the entity ID changes.
            manager.AddOrReplaceIdentityProvider(org, EntityId("https://idp.example/old"), sso, null);

            manager.AddOrReplaceIdentityProvider(org, EntityId("https://idp.example/new"), sso, null);

            var providers = manager.GetOrCreateAuthServicesOptions(org).IdentityProviders;
            // Declared ahead because the dynamic EntityId argument makes TryGetValue a dynamically
            // bound call, where an out variable's type cannot be inferred and the result is
            // dynamic, hence the bool casts.
            Kentor.AuthServices.IdentityProvider provider;
            Assert.False((bool)providers.TryGetValue(EntityId("https://idp.example/old"), out provider));
            Assert.True((bool)providers.TryGetValue(EntityId("https://idp.example/new"), out provider));
        }
    }
}
