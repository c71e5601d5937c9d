// Stand-in for Kentor.AuthServices.Configuration.IOptions and IdentityProviderDictionary: the service provider's
// options with its identity providers by entity id.
using System.Collections.Generic;
using System.IdentityModel.Metadata;

namespace Kentor.AuthServices.Configuration
{
    public interface IOptions
    {
        SPOptions SPOptions { get; }

        IdentityProviderDictionary IdentityProviders { get; }
    }

    public class IdentityProviderDictionary
    {
        private readonly Dictionary<string, IdentityProvider> _providers = new Dictionary<string, IdentityProvider>();

        public void Add(IdentityProvider identityProvider)
        {
            lock (_providers)
            {
                _providers.Add(identityProvider.EntityId.Id, identityProvider);
            }
        }

        public bool TryGetValue(EntityId entityId, out IdentityProvider identityProvider)
        {
            lock (_providers)
            {
                return _providers.TryGetValue(entityId.Id, out identityProvider);
            }
        }

        public bool Remove(EntityId entityId)
        {
            lock (_providers)
            {
                return _providers.Remove(entityId.Id);
            }
        }

        public void Clear()
        {
            lock (_providers)
            {
                _providers.Clear();
            }
        }
    }
}
