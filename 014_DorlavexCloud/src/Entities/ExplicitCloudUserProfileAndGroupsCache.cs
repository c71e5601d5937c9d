namespace Dorlavex.Cloud.Entities
{
    /// <summary>
    /// Holds a user the caller has already looked up.
    /// </summary>
    internal class ExplicitCloudUserProfileAndGroupsCache : ICloudUserProfileAndGroupsCache
    {
        internal ExplicitCloudUserProfileAndGroupsCache(ICloudUserMembership value)
        {
            Value = value;
        }

        public ICloudUserMembership Value { get; }
    }
}
