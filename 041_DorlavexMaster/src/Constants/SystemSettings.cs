/*
 * Gives every system-level setting a string key as a compile-time constant, and gathers some of
 * those keys into two hash-based sets, SsoSettings and HiddenSystemSettings. Both sets are built
 * once, when the class is first initialized, from the constants declared above them, so changing a
 * constant's value also changes what the sets hold. Nested static classes add further keys under
 * qualified names such as SystemSettings.Authentication.ALLOWED_FAILED_LOGIN_ATTEMPTS, and the
 * hidden set takes one key from such a class. The two sets overlap, with six SAML keys in both.
 */
using System.Collections.Generic;

namespace Dorlavex.Master.Constants;

/// <summary>
/// Because these are const fields, C# copies each value into every call site at compile time, and
/// an assembly built against an older value keeps using it until it is rebuilt. The key is the
/// value, not the constant name, and the two often differ: APPLICATION_URL holds "ExternalURL".
/// Renaming a constant leaves the key as it was, but editing a string names a different key.
/// </summary>
public static class SystemSettings {
	public const string ADMIN_EMAIL_ADDRESS = "AdminEmailAddress";
	public const string ACCOUNT_TIMEOUT_EMAIL_BODY = "AccountTimeoutEmailBody";
	public const string APPLICATION_URL = "ExternalURL";
	public const string BUILD_SQL_TIMEOUT = "BuildSqlTimeout";
	public const string CHART_ROW_LIMIT = "ChartRowLimit";
	/// <summary>
	/// The text before the colon is shared by all four CRM_ keys and is part of each key string, so
	/// leaving it out gives a different key.
	/// </summary>
	public const string CRM_ACCOUNT_URL = "DorlavexCRM:AccountURL";
	public const string CRM_DASHBOARD_URL = "DorlavexCRM:DashboardURL";
	public const string CRM_OVERDUE_DATE_THRESHOLD = "DorlavexCRM:OverdueDateThreshold";
	public const string CRM_OVERWRITE_EXISTING_VALUES = "DorlavexCRM:OverwriteExistingValues";
	/// <summary>
	/// Holds "IntegrationTimeout", so searching for the constant's own words finds no matching key
	/// text.
	/// </summary>
	public const string CUSTOM_ACTION_TIMEOUT = "IntegrationTimeout";
	public const string CUSTOMER_UUID = "CustomerUUID";
	public const string DATA_COMPRESSION_TYPE_BUILD_DB_ANCILLARY_TABLES = "DataCompressionType_BuildDBAncillaryTables";
	public const string DATA_COMPRESSION_TYPE_BUILD_DB_INDEXED_VIEWS = "DataCompressionType_BuildDBIndexedViews";
	public const string DATA_COMPRESSION_TYPE_BUILD_DB_QUANTA_PERIOD_TABLES = "DataCompressionType_BuildDBQuantaPeriodTables";
	public const string DATA_COMPRESSION_TYPE_BUILD_DB_QUANTA_TABLES = "DataCompressionType_BuildDBQuantaTables";
	public const string DATA_COMPRESSION_TYPE_SYNC_DB_ITEM_TABLES = "DataCompressionType_SyncDBItemTables";
	public const string DAYS_OF_INACTIVITY_UNTIL_DATABASE_SUSPENSION = "DaysOfInactivityUntilDatabaseSuspension";
	public const string DATABASE_PREFIX = "DatabasePrefix";
	public const string DEBTOR_ID = "DebtorID";
	/// <summary>
	/// "Debug" has a capital D, while UserSettings.DEBUG is "debug". Under ordinal comparison,
	/// which the HashSets here use by default, these are two different strings.
	/// </summary>
	public const string DEBUG = "Debug";
	public const string DEFAULT_COUNTRY = "DefaultCountry";
	public const string DEFAULT_LANGUAGE = "DefaultLanguage";
	public const string DEFAULT_USER_TEMPLATE = "DefaultUserTemplate";
	public const string DESIGNER_UPLOAD_SPREADSHEET_NUMBER_COLUMN_HANDLING = "DesignerUpload_SpreadsheetNumberColumnHandling";
	public const string DISABLE_ENHANCED_PROFILE_SECURITY = "DisableEnhancedProfileSecurity";
	public const string DISABLE_FRAME_OPTIONS_HEADER = "DisableFrameOptionsHeader";
	public const string DISABLE_PER_ROUTE_SECURITY_HEADERS = "DisablePerRouteSecurityHeaders";
	public const string DISABLE_REMEMBER_ME = "DisableRememberMe";
	public const string DISABLE_URL_WIDGET_SECURITY_IMPROVEMENTS = "DisableUrlWidgetSecurityImprovements";
	public const string DOMAIN = "Domain";
	public const string DYNAMIC_LOGO_PATH = "DynamicLogoPath";
	public const string DYNAMIC_LOGO_COLLAPSED_PATH = "DynamicLogoCollapsedPath";
	public const string ENABLE_EXTENDED_SECURITY_HEADERS = "EnableExtendedSecurityHeaders";
	public const string ETL_SYNC_PROCESSING_STRATEGY = "ETL_Sync_Processing_Strategy";
	public const string ETL_DORLAVEX_CONNECT_PRIVATE_ALLOW_LIST = "ETL_DorlavexConnect_PrivateAllowList";
	public const string EXPORT_TIMEOUT_MINUTES = "ExportTimeoutMinutes";
	public const string EXTERNAL_DASHBOARD_CTA_URL = "ExternalDashboardCTAURL";
	public const string EXTERNAL_LINKS = "ExternalLinks";
	/// <summary>
	/// Every FEATURE_ constant from here down to FEATURE_RESTRICT_DORLAVEX_USER_ACCESS holds a
	/// value starting with "Feature_", and no other value in this class does. A prefix test on that
	/// text therefore selects exactly this block. The rest of a value does not always follow its
	/// name: FEATURE_CSHARP_CA_CODE_USE_S3 holds "Feature_CustomActionCSharpUseS3".
	/// </summary>
	public const string FEATURE_NEXT_GEN_MODES = "Feature_NextGenModes";
	public const string FEATURE_DASHBOARD_CACHE_SUMMARY_WIDGET_VALUES = "Feature_Dashboard_CacheSummaryWidgetValues";
	public const string FEATURE_CORE_NEWGEN_CHARTS = "Feature_CoreNewGenCharts";
	public const string FEATURE_CORE_DEV_NEWGEN_CHARTS = "Feature_CoreDevNewGenCharts";
	public const string FEATURE_CUSTOM_LOGO_ENABLED = "Feature_CustomLogoEnabled";
	public const string FEATURE_CORE_GLOBAL_NAVIGATION = "Feature_CoreGlobalNavigation";
	public const string FEATURE_CUSTOM_ACTION_CONFIG_EDITOR = "Feature_CustomActionConfigEditor";
	public const string FEATURE_CUSTOM_ACTION_CSHARP_ACCESS = "Feature_CustomActionCSharpAccess";
	public const string FEATURE_CSHARP_CA_CODE_USE_S3 = "Feature_CustomActionCSharpUseS3";
	public const string FEATURE_POST_SYNC_ACTIONS = "Feature_PostSyncActions";
	public const string FEATURE_DASHBOARD_LAZY_LOADING = "Feature_DashboardLazyLoading";
	public const string FEATURE_ANALYTICS_DISABLE_PGM_NESTED_GRID = "Feature_Analytics_DisablePGMNestedGrid";
	public const string FEATURE_DISABLE_GLOBAL_SESSION_LOCK = "Feature_DisableGlobalSessionLock";
	public const string FEATURE_DISABLE_PART_PATCHING = "Feature_DisablePartPatching";
	public const string FEATURE_ENABLE_BUILD_DATABASE_CLUSTERED_INDEXING = "Feature_EnableBuildDatabaseClusteredIndexing";
	public const string FEATURE_ENABLE_BUILD_VIEW_INLINE_SQL = "Feature_EnableBuildViewInlineSql";
	public const string FEATURE_ENABLE_MAX_DB_SIZE = "Feature_EnableMaxDBSize";
	public const string FEATURE_ENABLE_QUICKER_DATABASE_BUILDS = "Feature_EnableQuickerDatabaseBuilds";
	/// <summary>
	/// "Feature_EnableQuickerDatabaseBuilds" is a prefix of this key's
	/// "Feature_EnableQuickerDatabaseBuildsV2". A StartsWith test on the first key would match both
	/// keys, while an equality test keeps them apart.
	/// </summary>
	public const string FEATURE_ENABLE_QUICKER_DATABASE_BUILDS_V2 = "Feature_EnableQuickerDatabaseBuildsV2";
	public const string FEATURE_ETL_ENABLE_HIDE_EXPORT_PARAMETERS = "Feature_ETL_EnableHideExportParameters";
	public const string FEATURE_ETL_ENABLE_DORLAVEX_CONNECT = "Feature_ETL_EnableDorlavexConnect";
	/// <summary>
	/// Holds "Feature_ETL_EnableQuickerFinancialDatabaseLoad"; the word Optimization in the
	/// constant name does not appear in the key.
	/// </summary>
	public const string FEATURE_ETL_ENABLE_FINANCIAL_DATABASE_LOAD_OPTIMIZATION = "Feature_ETL_EnableQuickerFinancialDatabaseLoad";
	public const string FEATURE_ETL_EXCLUDE_TRIAL_BALANCE = "Feature_ETL_ExcludeTrialBalance";
	public const string FEATURE_FORCE_COLUMN_STORE_INDEXING = "Feature_ForceColumnStoreIndexing";
	public const string FEATURE_FS_APP = "Feature_FSApp";
	public const string FEATURE_FS_HOME = "Feature_FSHome";
	public const string FEATURE_FS_CELL_COMMENTARY = "Feature_FSCellCommentary";
	public const string FEATURE_FS_HYBRID_STREAMS = "Feature_FSHybridStreams";
	public const string FEATURE_FS_LEVELS = "Feature_FSLevels";
	public const string FEATURE_FS_RETAINED_EARNINGS = "Feature_FSRetainedEarnings";
	public const string FEATURE_FS_TRIAL_BALANCE_2 = "Feature_FSTrialBalance2";
	public const string FEATURE_FS_WALKTHROUGHS = "Feature_FSWalkthroughs";
	public const string FEATURE_FSMC = "Feature_FSMC";
	public const string FEATURE_FS_NEW_EXPORTS = "Feature_FSNewExports";
	public const string FEATURE_FS_GROUPS = "Feature_FSGroups";
	public const string FEATURE_FS_CREATE_BUDGET = "Feature_FSCreateBudget";
	public const string FEATURE_GLOBAL_USER_IDS = "Feature_GlobalUserIds";
	public const string FEATURE_GLOBAL_DATABASE_IDS = "Feature_GlobalDatabaseIds";
	public const string FEATURE_GLOBAL_STATEMENT_IDS = "Feature_GlobalStatementIds";
	public const string FEATURE_FS_INVERSE_VARIANCE = "Feature_FSInverseVariance";
	public const string FEATURE_HANGFIRE_BUILD_DELAY = "Feature_HangfireBuildDelay";
	public const string FEATURE_IGNORE_DATABASE_SHRINK = "Feature_IgnoreDatabaseShrink";
	public const string FEATURE_IN_APP_CAMPAIGN = "Feature_InAppCampaign";
	public const string FEATURE_INCREMENTAL_BY_KEY_INDEXING = "Feature_IncrementalByKeyIndexing";
	public const string FEATURE_NEW_NAVIGATION = "Feature_NewNavigation";
	public const string FEATURE_NEW_NAVIGATION_SWITCH = "Feature_NewNavigationSwitch";
	public const string FEATURE_NEW_BULK_UPDATE_RESTRICTIONS_EDITOR = "Feature_NewBulkUpdateRestrictionsEditor";
	public const string FEATURE_NEXT_GEN_ETL = "Feature_NextGenETL";
	public const string FEATURE_NON_UNIQUE_EMAIL = "Feature_NonUniqueEmail";
	public const string FEATURE_PARTFILE_VERSIONING = "Feature_PartFileVersioning";
	public const string FEATURE_LEGACY_API_AUTHN = "Feature_LegacyApiAuthN";
	public const string FEATURE_NEW_ADMIN_APP = "Feature_NewAdminApp";
	public const string FEATURE_DISABLE_ANALYTICS_EXPRESSION_PARSING = "Feature_DisableAnalyticsExpressionParsing";
	public const string FEATURE_ENABLE_ANALYTICS_UPDATE_ALERT_CACHE_AFTER_BUILD = "Feature_EnableAnalyticsUpdateAlertCacheAfterBuild";
	public const string FEATURE_DISABLE_MULTIPLE_TRANS_GUARD = "Feature_DisableMultipleTransGuard";
	public const string FEATURE_QE_AVOID_SUMMARY_VIEWS = "Feature_QEAvoidSummaryPeriodDimensionViews";
	public const string FEATURE_GENIE = "Feature_Genie";
	public const string FEATURE_ENABLE_DATABASE_EDITING = "Feature_EnableDatabaseEditing";
	public const string FEATURE_RESTRICT_DORLAVEX_USER_ACCESS = "Feature_RestrictDorlavexUserAccess";
	public const string FILE_UPLOAD_DIRECTORY = "FileUploadDirectory";
	/// <summary>
	/// Despite the FINANCIAL_STATEMENTS_ prefix in its name, the key is plain
	/// "CashFlowBankAccounts". The constant lives in the outer class, not in the nested
	/// FinancialStatements class.
	/// </summary>
	public const string FINANCIAL_STATEMENTS_CASH_FLOW_BANK_ACCOUNTS = "CashFlowBankAccounts";
	public const string FS_APP_BRANCH_IDENTIFIER = "FSAppBranchIdentifier";
	/// <summary>
	/// This is the only key in this class that starts with a lower-case letter. Under ordinal
	/// comparison, "GeoCacheLimit" would be a different string.
	/// </summary>
	public const string GEO_CACHE_LIMIT = "geoCacheLimit";
	public const string GOOGLE_MAPS_GEOCODING_API_KEY = "GoogleMapsGeocodingAPIKey";
	public const string HANGFIRE_BUILD_DELAY_SECONDS = "HangfireBuildDelaySeconds";
	public const string HEAP_ANALYTICS_ID = "HeapAnalyticsId";
	public const string INSTANCE_UUID = "InstanceUUID";
	public const string JIT_USERS_ENABLED = "JITUsersEnabled";
	public const string LDAP_CONNECTION = "LDAPConnectionString";
	public const string LDAP_GROUP = "LDAPGroup";
	public const string LDAP_PASSWORD = "LDAPPassword";
	public const string LDAP_RESET_PASSWORD_URL = "LDAPResetPasswordURL";
	public const string LDAP_USERNAME = "LDAPUsername";
	public const string LDFPATH = "LDFPath";
	public const string LEGACY_SMTP = "LegacySmtp";
	public const string LICENCE_BUDGETING_AND_FORECASTING = "LicenceBudgetingAndForecasting";
	public const string LICENCE_COUNT = "LicenceCount";
	public const string LICENCE_CRM_COUNT = "LicenceCRMCount";
	public const string LICENCE_FINANCIAL_STATEMENTS = "LicenceFinancialStatements";
	public const string LICENCE_KEY = "LicenceKey";
	public const string LICENCE_NAME = "LicenceName";
	public const string LICENCE_REBATES_COUNT = "LicenceRebatesCount";
	public const string LICENCE_VIEWER_COUNT = "LicenceViewerCount";
	public const string LOG_QUERY = "LogQuery";
	public const string MARKETING_PANEL_IMAGE_URL = "MarketingPanelImageURL";
	public const string MARKETING_PANEL_TARGET_URL = "MarketingPanelTargetURL";
	public const string MAX_DATA_SIZE_GB = "MaxDataSizeGB";
	public const string MAX_LOG_SIZE_GB = "MaxLogSizeGB";
	public const string MDFPATH = "MDFPath";
	/// <summary>
	/// Holds "NextGen_BF_ETL" and sits outside the Feature_ block, so a "Feature_" prefix test does
	/// not pick it up.
	/// </summary>
	public const string NEXT_GEN_BF_ETL = "NextGen_BF_ETL";
	public const string NEXT_GEN_DESIGNER_BUILD_LAMBDA_NAME = "NextGenDesignerBuildLambdaName";
	public const string NEXT_GEN_BUILD_API_LAMBDA_NAME = "NextGenBuildApiLambdaName";
	public const string PASSWORD_CANNOT_BE_USERNAME = "PasswordCannotBeUserName";
	public const string PASSWORD_AUTOMATIC_EXPIRY = "PasswordAutomaticExpiry";
	public const string PASSWORD_CHANGE_PREVENTION = "PasswordChangePrevention";
	public const string PASSWORD_MINIMUM_LENGTH = "PasswordMinimumLength";
	public const string PASSWORD_MINIMUM_NUMBER_OF_NUMBERS = "PasswordMinimumNumberOfNumbers";
	public const string PASSWORD_MINIMUM_NUMBER_OF_SPECIAL_CHARACTERS = "PasswordMinimumNumberOfSpecialCharacters";
	public const string PASSWORD_MINIMUM_NUMBER_OF_UPPER_CASE_LETTERS = "PasswordMinimumNumberOfUpperCaseLetters";
	public const string PASSWORD_RESET_EMAIL_BODY = "PasswordResetEmailBody";
	public const string PERIOD_DIALOG_ADDITIONAL_YEARS = "PeriodDialogAdditionalYears";
	public const string DORLAVEX_REBATES_WEB_URL = "DorlavexRebatesWebUrl";
	public const string REAL_TIME_RECORD_LIMIT = "RealTimeRecordLimit";
	public const string REBATES_APP_BRANCH_IDENTIFIER = "RebatesAppBranchIdentifier";
	public const string REBATES_BLOCK_DESIGNER_SAVE_IF_CALCULATION_ELEMENT_REMOVED = "Rebates_BlockDesignerSaveIfCalcElementRemoved";
	public const string REBATES_CHILD_NOT_BASED_ON_PARENT = "Rebates_ChildNotBasedOnParent";
	public const string REBATES_MISSING_DATABASE_ELEMENTS_FAIL_EARLY = "Rebates_MissingDatabaseElementsFailEarly";
	public const string REBATES_URL = "RebatesURL";
	public const string SAML_ENABLED = "SAMLEnabled";
	/// <summary>
	/// Holds "SAMLForced", which does not contain the constant name. Both sets below list it under
	/// this constant.
	/// </summary>
	public const string ENHANCED_SAML_SECURITY = "SAMLForced";
	/// <summary>
	/// The IdP keys put an underscore after SAML, as in "SAML_IDPEntityID", while SAML_ENABLED
	/// holds "SAMLEnabled" with none. A prefix test on "SAML_" therefore matches the four IdP keys
	/// but not SAMLEnabled or SAMLForced.
	/// </summary>
	public const string SAML_IDP_DISPLAY_NAME = "SAML_IDPDisplayName";
	public const string SAML_IDP_ENTITY_ID = "SAML_IDPEntityID";
	public const string SAML_IDP_SSO_SERVICE_URL = "SAML_IDPSingleSignOnServiceUrl";
	public const string SAML_IDP_X509_CERT = "SAML_IDPX509Cert";
	public const string SEND_HEALTH_CHECK = "SendHealthCheck";
	public const string SERVICE_URL = "ServiceURL";
	public const string SIDE_NAV_MENU_EXPANDED = "SideNavMenuExpanded";
	public const string SMTP_FROM_ADDRESS = "SMTPFromAddress";
	public const string SMTP_FROM_NAME = "SMTPFromName";
	public const string SMTP_PASSWORD = "SMTPPassword";
	public const string SMTP_PORT = "SMTPPort";
	public const string SMTP_SERVER = "SMTPServer";
	public const string SMTP_SSL = "SMTPSSL";
	public const string SMTP_USERNAME = "SMTPUsername";
	public const string SPLASH_URL = "SplashURL";
	public const string SUBSCRIPTIONS_JOB_ID = "SubscriptionsJobID";
	public const string SYNC_DOWNLOAD_URL = "SyncDownloadURL";
	public const string SYNC_FILES_LOCATION = "SyncFilesLocation";
	public const string SYNC_S3_BASE_PATH = "SyncS3BasePath";
	public const string SYNC_S3_BUCKET = "SyncS3Bucket";
	public const string SYNC_S3_CONFIG_BUCKET = "SyncS3ConfigBucket";
	public const string SYNC_S3_LOGS_BUCKET = "SyncS3LogsBucket";
	public const string SYNC_S3_PART_VERSIONS_PER_ITEM_LIMIT = "SyncS3PartVersionsPerItemLimit";
	public const string SYNC_S3_REGION = "SyncS3Region";
	/// <summary>
	/// Despite its SSO wording, this key is not a member of SsoSettings.
	/// </summary>
	public const string SYNC_SSO_USERS_ENABLED = "SyncSSOUsersEnabled";
	public const string SYNC_STORAGE_PROVIDER = "SyncStorageProvider";
	public const string TEMP_FILES_LOCATION = "TempFilesLocation";
	public const string TEXT_WIDGETS_ENABLE_HTML = "TextWidgetsEnableHTML";
	public const string TIMEOUT = "Timeout";
	public const string TRAN_COUNT = "TranCount";
	public const string USER_PILOT_TOKEN_OVERRIDE = "UserPilotTokenOverride";
	public const string SEND_DETAILS_USERNAME_EMAIL_BODY = "SendDetailsUsernameEmailBody";
	public const string SEND_DETAILS_PASSWORD_EMAIL_BODY = "SendDetailsPasswordEmailBody";

	/// <summary>
	/// A get-only auto-property whose initializer runs once, during type initialization, so every
	/// read returns the same HashSet. Its static type, IReadOnlyCollection&lt;string&gt;, offers
	/// only Count and enumeration. LINQ's Enumerable.Contains on it still uses HashSet's hash
	/// lookup, because HashSet implements ICollection&lt;string&gt;. Of its seven names, all except
	/// JIT_USERS_ENABLED also appear in HiddenSystemSettings.
	/// </summary>
	public static IReadOnlyCollection<string> SsoSettings { get; } = new HashSet<string> {
		JIT_USERS_ENABLED,
		SAML_ENABLED,
		ENHANCED_SAML_SECURITY,
		SAML_IDP_DISPLAY_NAME,
		SAML_IDP_ENTITY_ID,
		SAML_IDP_SSO_SERVICE_URL,
		SAML_IDP_X509_CERT,
	};

	/// <summary>
	/// The collection initializer calls Add once per entry. HashSet.Add returns false on a repeat
	/// rather than throwing, so a key listed twice would be kept once with no error. Entries mix
	/// this class's constants, a nested-class constant and a bare literal, and all compare
	/// ordinally. Of the nested classes' keys, only Authentication.ALLOWED_FAILED_LOGIN_ATTEMPTS is
	/// a member.
	/// </summary>
	public static IReadOnlyCollection<string> HiddenSystemSettings = new HashSet<string> {
		ADMIN_EMAIL_ADDRESS,
		Authentication.ALLOWED_FAILED_LOGIN_ATTEMPTS,
		DEFAULT_LANGUAGE,
		DISABLE_REMEMBER_ME,
		DOMAIN,
		APPLICATION_URL,
		GOOGLE_MAPS_GEOCODING_API_KEY,
		LDAP_CONNECTION,
		LDAP_GROUP,
		LDAP_PASSWORD,
		LDAP_USERNAME,
		LICENCE_COUNT,
		LICENCE_CRM_COUNT,
		LICENCE_KEY,
		LICENCE_NAME,
		LICENCE_REBATES_COUNT,
		LICENCE_VIEWER_COUNT,
		LICENCE_FINANCIAL_STATEMENTS,
		MARKETING_PANEL_IMAGE_URL,
		MARKETING_PANEL_TARGET_URL,
		PASSWORD_CANNOT_BE_USERNAME,
		PASSWORD_CHANGE_PREVENTION,
		PASSWORD_AUTOMATIC_EXPIRY,
		PASSWORD_MINIMUM_LENGTH,
		PASSWORD_MINIMUM_NUMBER_OF_NUMBERS,
		PASSWORD_MINIMUM_NUMBER_OF_SPECIAL_CHARACTERS,
		PASSWORD_MINIMUM_NUMBER_OF_UPPER_CASE_LETTERS,
		CRM_ACCOUNT_URL,
		CRM_DASHBOARD_URL,
		CRM_OVERWRITE_EXISTING_VALUES,
		EXTERNAL_LINKS,
		SMTP_FROM_ADDRESS,
		SMTP_FROM_NAME,
		SMTP_PASSWORD,
		SMTP_PORT,
		SMTP_SSL,
		SMTP_SERVER,
		SMTP_USERNAME,
		SEND_HEALTH_CHECK,
		TEXT_WIDGETS_ENABLE_HTML,
		"Version",
		SAML_ENABLED,
		ENHANCED_SAML_SECURITY,
		SAML_IDP_DISPLAY_NAME,
		SAML_IDP_ENTITY_ID,
		SAML_IDP_SSO_SERVICE_URL,
		SAML_IDP_X509_CERT,
		SUBSCRIPTIONS_JOB_ID,
		FS_APP_BRANCH_IDENTIFIER,
		REBATES_APP_BRANCH_IDENTIFIER,
		ETL_DORLAVEX_CONNECT_PRIVATE_ALLOW_LIST
	};

	/// <summary>
	/// Nested static classes give related keys a qualified C# name. The nesting changes only that
	/// name, not the key string, which carries no Authentication prefix.
	/// </summary>
	public static class Authentication {
		public const string ALLOWED_FAILED_LOGIN_ATTEMPTS = "AllowedFailedLoginAttempts";
	}

	public static class BudgetingAndForecasting {
		public const string APP_BASE_URL = "BFAppBaseUrl";
	}

	/// <summary>
	/// EtlSqlUser and QuerySqlUser build each value from the class name plus Password or Username.
	/// This keeps "EtlSqlUserPassword", "QuerySqlUserPassword", "LDAPPassword" and "SMTPPassword"
	/// distinct from one another.
	/// </summary>
	public static class EtlSqlUser {
		public const string PASSWORD = "EtlSqlUserPassword";
		public const string USERNAME = "EtlSqlUserUsername";
	}

	public static class FinancialStatements {
		/// <summary>
		/// Same text as UserSettings.EXCHANGE_RATES_SYNC_CONFIG, so the two constants compare
		/// equal.
		/// </summary>
		public const string EXCHANGE_RATES_SYNC_CONFIG = "ExchangeRatesSyncConfig";
	}

	/// <summary>
	/// Unlike EtlSqlUser and QuerySqlUser, these values carry no class-name prefix: the key is
	/// "AWSKeyID", not one starting with JWTToken.
	/// </summary>
	public static class JWTToken {
		public const string AWS_KEY_ID = "AWSKeyID";
		public const string AWS_REGION = "AWSRegion";
		public const string AWS_SECRET = "AWSSecret";
		public const string KMS_KEY_ID = "KMSKeyID";
	}

	public static class QuerySqlUser {
		public const string PASSWORD = "QuerySqlUserPassword";
		public const string USERNAME = "QuerySqlUserUsername";
	}
}
