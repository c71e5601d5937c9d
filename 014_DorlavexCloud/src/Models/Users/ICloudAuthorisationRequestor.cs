namespace Dorlavex.Cloud.Models.Users
{
    /// <summary>
    /// Permission checks for the current cloud user: profile settings by name and group membership.
    /// </summary>
    public interface ICloudAuthorisationRequestor
    {
        bool IsAuthorised(string profileSetting);

        void ThrowIfUnauthorised(string profileSetting);

        bool IsMemberOfGroup(int groupId);
    }
}
