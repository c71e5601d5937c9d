/*
 * Message keys for the master app. Most constants hold their own name through nameof, so each
 * value equals its identifier text. A few are composite format strings instead: a key prefix
 * followed by colon-separated {0} and {1} placeholders, or a single {0}, to be filled by string
 * formatting.
 */
namespace Dorlavex.Master.Constants
{
    /// <summary>
    /// Shares its simple name with Dorlavex.Master.BFP.Messages, so code that imports both
    /// namespaces must qualify which class it means.
    /// </summary>
    public static class Messages
    {
        /// <summary>
        /// Because the value comes from nameof, renaming this constant also changes its string
        /// value.
        /// </summary>
        public const string ONE_OR_MORE_SPECIFIED_OWNERS_DO_NOT_EXIST = nameof(ONE_OR_MORE_SPECIFIED_OWNERS_DO_NOT_EXIST);
        public const string CANNOT_GRANT_EXTERNAL_USER_ACCESS_TO_DATABASE = nameof(CANNOT_GRANT_EXTERNAL_USER_ACCESS_TO_DATABASE);
        public const string CANNOT_SET_BLANK_PASSWORD = nameof(CANNOT_SET_BLANK_PASSWORD);
        public const string CANNOT_SET_EXTERNALID_IF_NO_OWNER = nameof(CANNOT_SET_EXTERNALID_IF_NO_OWNER);
        public const string CHANGE_OF_OWNER_NOT_AUTHORISED = nameof(CHANGE_OF_OWNER_NOT_AUTHORISED);
        public const string EXTERNALID_MUST_CHANGE_IF_OWNERID_CHANGES = nameof(EXTERNALID_MUST_CHANGE_IF_OWNERID_CHANGES);
        public const string DATABASE_NOT_FOUND = nameof(DATABASE_NOT_FOUND);
        public const string LOCKED_SOURCE_MUST_HAVE_OWNERS = nameof(LOCKED_SOURCE_MUST_HAVE_OWNERS);
        /// <summary>
        /// A format string: with arguments A and B it yields NO_ACCESS:A:B, whereas a bare nameof
        /// key carries no arguments.
        /// </summary>
        public const string NO_ACCESS = "NO_ACCESS:{0}:{1}";
        public const string INVALID_XML = nameof(INVALID_XML);
        public const string RESTRICTION_MUST_CONTAIN_AT_LEAST_ONE_STREAM = nameof(RESTRICTION_MUST_CONTAIN_AT_LEAST_ONE_STREAM);
        public const string RESTRICTION_MUST_CONTAIN_AT_LEAST_ONE_DIMENSION = nameof(RESTRICTION_MUST_CONTAIN_AT_LEAST_ONE_DIMENSION);
        public const string RESTRICTION_MUST_CONTAIN_AT_LEAST_ONE_MEASURE = nameof(RESTRICTION_MUST_CONTAIN_AT_LEAST_ONE_MEASURE);
        /// <summary>
        /// Same two-argument pattern: with arguments X and Y it yields MUST_SET_EXACTLY_ONE:X:Y.
        /// </summary>
        public const string MUST_SET_EXACTLY_ONE = "MUST_SET_EXACTLY_ONE:{0}:{1}";
        public const string INVALID_SOURCE_NAME = nameof(INVALID_SOURCE_NAME);
        public const string DUPLICATE_CUSTOM_ACTION_DATABASE_EXISTS = nameof(DUPLICATE_CUSTOM_ACTION_DATABASE_EXISTS);
        public const string CANNOT_UPDATE_CUSTOM_ACTION_LANGUAGE = nameof(CANNOT_UPDATE_CUSTOM_ACTION_LANGUAGE);
        public const string PASSWORD_DOES_NOT_CONFORM_TO_POLICY = nameof(PASSWORD_DOES_NOT_CONFORM_TO_POLICY);
        public const string SUBSCRIPTION_MUST_BE_UNIQUE = nameof(SUBSCRIPTION_MUST_BE_UNIQUE);
        public const string SUBSCRIPTION_MUST_HAVE_SCHEDULE = nameof(SUBSCRIPTION_MUST_HAVE_SCHEDULE);
        public const string CANNOT_BE_ZERO = nameof(CANNOT_BE_ZERO);
        public const string NON_QUERY_CUSTOM_ACTION_CANNOT_BE_SHARED = nameof(NON_QUERY_CUSTOM_ACTION_CANNOT_BE_SHARED);
        /// <summary>
        /// This and the next two keys are format strings, each taking two arguments after its
        /// prefix.
        /// </summary>
        public const string CANNOT_DELETE_SOLUTION_ITEM = "CANNOT_DELETE_SOLUTION_ITEM:{0}:{1}";
        public const string CANNOT_DELETE_SOURCE_WITH_SCRIPTS = "CANNOT_DELETE_SOURCE_WITH_SCRIPTS:{0}:{1}";
        public const string CANNOT_UPDATE_SOLUTION_ITEM = "CANNOT_UPDATE_SOLUTION_ITEM:{0}:{1}";
        public const string CRM_LICENCE_COUNT_EXCEEDED = nameof(CRM_LICENCE_COUNT_EXCEEDED);
        public const string DATABASE_CANNOT_BE_SAVED_AGAINST_NON_QUERY_CUSTOM_ACTION = nameof(DATABASE_CANNOT_BE_SAVED_AGAINST_NON_QUERY_CUSTOM_ACTION);
        public const string FULL_LICENCE_COUNT_EXCEEDED = nameof(FULL_LICENCE_COUNT_EXCEEDED);
        /// <summary>
        /// Takes a single argument: with 5 it yields INSUFFICIENT_LICENCE_COUNT:5.
        /// </summary>
        public const string INSUFFICIENT_LICENCE_COUNT = "INSUFFICIENT_LICENCE_COUNT:{0}";
        public const string NO_SAVE_DASHBOARD_PROFILE_SETTING = nameof(NO_SAVE_DASHBOARD_PROFILE_SETTING);
        public const string NO_SAVE_FAVOURITE_PROFILE_SETTING = nameof(NO_SAVE_FAVOURITE_PROFILE_SETTING);
        public const string NOT_DASHBOARD_OWNER = nameof(NOT_DASHBOARD_OWNER);
        public const string NOT_FAVOURITE_OWNER = nameof(NOT_FAVOURITE_OWNER);
        public const string REBATES_LICENCE_COUNT_EXCEEDED = nameof(REBATES_LICENCE_COUNT_EXCEEDED);
        public const string SYSTEM_PROFILES_CANNOT_BE_UPDATED_OR_DELETED = nameof(SYSTEM_PROFILES_CANNOT_BE_UPDATED_OR_DELETED);
        public const string USER_DATABASE_ALREADY_EXISTS = nameof(USER_DATABASE_ALREADY_EXISTS);
        public const string VIEWER_LICENCE_COUNT_EXCEEDED = nameof(VIEWER_LICENCE_COUNT_EXCEEDED);
        public const string MUST_BE_32_CHARACTERS_LONG = nameof(MUST_BE_32_CHARACTERS_LONG);
        public const string NOT_UNIQUE_IN_FOLDER = nameof(NOT_UNIQUE_IN_FOLDER);
        public const string INVALID_LICENCE_KEY = nameof(INVALID_LICENCE_KEY);
        public const string EXTERNAL_LINKS_NOT_CONFIGURED = nameof(EXTERNAL_LINKS_NOT_CONFIGURED);
        public const string ONE_OR_MORE_REBATES_HAVE_FAILED_DURING_CALCULATION = nameof(ONE_OR_MORE_REBATES_HAVE_FAILED_DURING_CALCULATION);
        public const string UNSUBSCRIBE_TOKEN_DOES_NOT_EXIST = nameof(UNSUBSCRIBE_TOKEN_DOES_NOT_EXIST);
        public const string REQUIRED_IF_SETTING_LICENCE = nameof(REQUIRED_IF_SETTING_LICENCE);
    }
}
