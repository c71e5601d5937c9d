using Dorlavex.Cloud.Constants;

namespace Dorlavex.Cloud.Models
{
    /// <summary>
    /// The profile settings that grant access to an administration area.
    /// </summary>
    public static class AccessLevel
    {
        public const string Administration_Users = ProfileSettings.ADMINISTRATION_USERS;
    }
}
