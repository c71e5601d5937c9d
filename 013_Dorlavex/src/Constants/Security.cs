/*
 * Holds security names: the authentication type string for external access, the pipeline item keys
 * for the referer entity and external ID, and the right names used in authorisation checks.
 */
namespace Dorlavex.Constants
{
    public static class Security
    {
        public const string EXTERNAL_AUTHENTICATION_TYPE = "Anonymous";
        public const string REFERER_ENTITY_PIPELINE_ITEM_NAME = "RefererEntity";
        public const string REFERER_EXTERNAL_ID_PIPELINE_ITEM_NAME = "RefererExternalID";

        /// <summary>
        /// Profile setting names checked with IsAuthorised/Authorise; the names without the
        /// "Administration_" prefix are administration areas for CanAdminister, which adds it.
        /// </summary>
        public static class RightNames
        {
            /// <summary>
            /// The Administration_ names alias ProfileSettings constants, so they always equal the
            /// profile setting names; the last two are plain string literals.
            /// </summary>
            public const string Administration = ProfileSettings.ADMINISTRATION;
            public const string Administration_AllUsers = ProfileSettings.ADMINISTRATION_USERS;
            public const string Administration_Settings = ProfileSettings.ADMINISTRATION_SETTINGS;
            public const string Administration_UsersDatabaseAccess = ProfileSettings.ADMINISTRATION_USERS_DATABASEACCESS;
            public const string Administration_UsersProfiles = ProfileSettings.ADMINISTRATION_USERS_PROFILES;
            public const string UsersDatabaseAccess = "UsersDatabaseAccess";
            public const string UsersProfiles = "UsersProfiles";
        }
    }
}
