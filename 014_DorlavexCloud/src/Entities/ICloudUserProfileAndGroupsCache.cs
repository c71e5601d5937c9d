namespace Dorlavex.Cloud.Entities
{
    /// <summary>
    /// Holds the current user's profile and groups for authorisation checks.
    /// </summary>
    public interface ICloudUserProfileAndGroupsCache
    {
        ICloudUserMembership Value { get; }
    }
}
