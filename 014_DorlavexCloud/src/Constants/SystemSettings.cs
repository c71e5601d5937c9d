/*
 * Holds the names of system-wide settings as constants, so code that reads or writes a setting by
 * name uses one shared string. Each value is the setting's name, not its value, and the nested
 * SAML class groups the names for single sign-on configuration.
 */
namespace Dorlavex.Cloud.Constants
{
    public static class SystemSettings
    {
        public const string APPLICATION_URL = "ApplicationUrl";

        public const string APPLICATION_CORE_URL = "ApplicationCoreUrl";

        public const string DISABLE_URL_WIDGET_SECURITY_IMPROVEMENTS = "DisableUrlWidgetSecurityImprovements";

        public const string FEATURE_NEXT_GEN_MODES = "Feature_NextGenModes";

        public const string FEATURE_HANGFIRE_BUILD_DELAY = "Feature_HangfireBuildDelay";

        public const string FEATURE_NEXT_GEN_ETL = "Feature_NextGenETL";

        public const string HANGFIRE_BUILD_DELAY_SECONDS = "HangfireBuildDelaySeconds";

        public const string NEXT_GEN_BF_ETL = "NextGen_BF_ETL";

        public const string NEXT_GEN_DESIGNER_BUILD_LAMBDA_NAME = "NextGenDesignerBuildLambdaName";

        public const string NEXT_GEN_BUILD_API_LAMBDA_NAME = "NextGenBuildApiLambdaName";

        public const string ORGANISATION_SQL_PREFIX = "OrganisationSqlPrefix";

        public const string DORLAVEX_URL = "DorlavexURL";

        public const string REBATES_URL = "RebatesURL";

        public const string SYNC_FILES_LOCATION = "SyncFilesLocation";

        public const string TEMP_FILES_LOCATION = "TempFilesLocation";

        /// <summary>
        /// The value is only the name of the setting that holds this password, not a password.
        /// </summary>
        public const string MODIFY_SETTINGS_PASSWORD = "ModifySettingsPassword";

        public const string REBATES_BLOCK_DESIGNER_SAVE_IF_CALCULATION_ELEMENT_REMOVED = "Rebates_BlockDesignerSaveIfCalcElementRemoved";

        public const string REBATES_MISSING_DATABASE_ELEMENTS_FAIL_EARLY = "Rebates_MissingDatabaseElementsFailEarly";

        public const string TRIAL_DATABASE = "TrialDatabase";

        public const string TRIAL_EMAIL_URL = "TrialEmailURL";

        public const string TRIAL_LENGTH = "TrialLength";

        public const string TRIAL_LICENCE_COUNT = "TrialLicenceCount";

        public const string TRIAL_REGION = "TrialRegion";

        public const string TRIAL_SPLASH_URL = "TrialSplashURL";

        public const string TRIAL_SQL_SERVER = "TrialSQLServer";

        /// <summary>
        /// The constant's name differs from its value; the setting name is "URL".
        /// </summary>
        public const string URL_TEMPLATE = "URL";

        /// <summary>
        /// Nested so SAML names are referenced as SystemSettings.SAML members, kept apart from the
        /// top-level names.
        /// </summary>
        public static class SAML
        {
            public const string CERTIFICATE = "SAMLCertificate";

            public const string ENTITY_ID = "SAMLEntityID";

            public const string IS_ENABLED = "SAMLEnabled";

            public const string NAME = "SAMLName";

            public const string URL = "SAMLSignInURL";
        }
    }
}
