using System;
using Dorlavex.Cloud.Contexts;

namespace Dorlavex.Cloud.Entities
{
    /// <summary>
    /// Looks the signed-in user up once, on first use, and keeps the result for the lifetime scope.
    /// </summary>
    internal class CloudUserProfileAndGroupsCache : ICloudUserProfileAndGroupsCache
    {
        internal CloudUserProfileAndGroupsCache(IUnauthenticatedUserContext unauthenticatedUserContext)
        {
            LazyValue = new Lazy<ICloudUserMembership>(unauthenticatedUserContext.FindCurrentUser);
        }

        private Lazy<ICloudUserMembership> LazyValue { get; }

        public ICloudUserMembership Value => LazyValue.Value;
    }
}
