/*
 * Names of permission settings that a user's profile can grant, checked by name when deciding what
 * a user may do. OrganisationAuthoriser treats ADMINISTRATION_ORGANISATIONS as a blanket grant
 * over all organisations and uses Organisation_ names for rights limited to the user's groups.
 */
namespace Dorlavex.Cloud.Constants
{
    /// <summary>
    /// Settings that a user can have assigned to their profile (or individually).
    /// </summary>
    public static class ProfileSettings
    {
        /// <summary>
        /// Of this Administration_ group, OrganisationAuthoriser consults only
        /// ADMINISTRATION_ORGANISATIONS.
        /// </summary>
        public const string ADMINISTRATION_GENERATE_LICENCE = "Administration_Generate_Licence";
        public const string ADMINISTRATION_GROUPS = "Administration_Groups";
        public const string ADMINISTRATION_LOGS = "Administration_Logs";
        public const string ADMINISTRATION_ORGANISATIONS = "Administration_Organisations";
        public const string ADMINISTRATION_PROFILES = "Administration_Profiles";
        public const string ADMINISTRATION_REGIONS = "Administration_Regions";
        public const string ADMINISTRATION_SETTINGS = "Administration_Settings";
        public const string ADMINISTRATION_SOLUTIONS = "Administration_Solutions";
        public const string ADMINISTRATION_SQLSERVERS = "Administration_Sqlservers";
        public const string ADMINISTRATION_USERS = "Administration_Users";

        /// <summary>
        /// OrganisationAuthoriser checks CREATE alone, and DELETE, UPDATE, LICENCE or UPDATE_GROUP
        /// together with group membership; the other names here are not consulted there.
        /// </summary>
        public const string ORGANISATION_CREATE = "Organisation_Create";
        public const string ORGANISATION_DELETE = "Organisation_Delete";
        public const string ORGANISATION_LICENCE = "Organisation_Licence";
        public const string ORGANISATION_SIGN_IN = "Organisation_Sign_In";
        public const string ORGANISATION_SQL_PASSWORD = "Organisation_Sql_Password";
        public const string ORGANISATION_UPDATE = "Organisation_Update";
        public const string ORGANISATION_UPDATE_GROUP = "Organisation_Update_Group";
        public const string ORGANISATION_DORLAVEX_PASSWORD_RESET = "Organisation_Dorlavex_Password_Reset";
        public const string ORGANISATION_DORLAVEX_PASSWORD_COPY = "Organisation_Dorlavex_Password_Copy";
    }
}
