namespace Dorlavex.Constants.User
{
    /// <summary>
    /// Usernames of the Dorlavex reserved system users.
    /// </summary>
    public static class SystemUsers
    {
        /// <summary>
        /// The Dorlavex user.This account is used by the framework to perform some system actions, in particular the sync system.
        /// </summary>
        public const string DORLAVEX = "dorlavex";

        /// <summary>
        /// The length of new Dorlavex user passwords generated.
        /// </summary>
        public const int DORLAVEX_USER_GENERATED_PASSWORD_LENGTH = 32;
    }
}
