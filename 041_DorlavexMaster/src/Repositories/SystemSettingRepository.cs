/*
 * Exposes the application's stored settings as typed properties over IBaseSettingContext, mapping
 * each property to a fixed storage key. Getters turn stored text into strings, ints, bools, dates,
 * enums or lists and fall back to defaults when a value is missing or cannot be parsed, so callers
 * get a usable value. Most settings are global. A few are read per user, either through the user
 * ID from IUserIdentifierProvider or through the context's current-user lookup, and some of these
 * fall back to the global value. Setters for sensitive keys call SettingsAuthoriser.Authorise
 * before writing. The class also builds an LDAP object from the four LDAP settings and checks a
 * candidate password against the password policy settings.
 */
using Dorlavex.Constants;
using Dorlavex.Constants.ETL;
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Settings;
using Dorlavex.Sync.Client;
using Shared.Exceptions;
using Shared.Security;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Dorlavex.Master.Repositories
{
    /// <summary>
    /// Holds no state of its own beyond the three injected collaborators, so every property read
    /// goes to the setting context again and reflects the latest stored value.
    /// </summary>
    public class SystemSettingRepository : ISystemSettingRepository
    {
        /// <summary>
        /// Fallback for Custom_Action_Timeout, used when the IntegrationTimeout value is missing or
        /// negative.
        /// </summary>
        private const int DEFAULT_CUSTOM_ACTION_TIMEOUT = 90;
        /// <summary>
        /// Fallback for Real_Time_Record_Limit when RealTimeRecordLimit has no stored value.
        /// </summary>
        private const int DEFAULT_REAL_TIME_RECORD_LIMIT = 100;
        /// <summary>
        /// Fallback for DaysOfInactivityUntilDatabaseSuspension when nothing is stored under that
        /// key.
        /// </summary>
        private const int DEFAULT_DAYS_OF_INACTIVITY_UNTIL_DATABASE_SUSPENSION = 999;

        /// <summary>
        /// Stores the collaborators in get-only properties. The authoriser is used only by the
        /// guarded setters, and the user provider only by the per-user lookups.
        /// </summary>
        public SystemSettingRepository(
            IBaseSettingContext baseSettingContext,
            ISettingsAuthoriser settingsAuthoriser,
            IUserIdentifierProvider currentUserProvider)
        {
            BaseSettingContext = baseSettingContext;
            SettingsAuthoriser = settingsAuthoriser;
            CurrentUserProvider = currentUserProvider;
        }

        public string AccountTimeoutEmailBody
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("AccountTimeoutEmailBody"); }
            set { BaseSettingContext.SetGlobalValue("AccountTimeoutEmailBody", value); }
        }

        public string AdminEmailAddress
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("AdminEmailAddress"); }
            set { BaseSettingContext.SetGlobalValue("AdminEmailAddress", value); }
        }

        /// <summary>
        /// Read-only here. A missing value yields 0 through GetValueOrDefault.
        /// </summary>
        public int AllowedFailedLoginAttempts
        {
            get { return BaseSettingContext.FindGlobalValue_Int("AllowedFailedLoginAttempts").GetValueOrDefault(); }
        }

        /// <summary>
        /// The property name differs from its storage key: it reads and writes "ExternalURL".
        /// </summary>
        public string Application_Url
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("ExternalURL"); }
            set {
                // Authorise runs before the write, so any exception it raises stops the value from
                // being stored. The same pattern appears on every guarded setter below.
                SettingsAuthoriser.Authorise();
                BaseSettingContext.SetGlobalValue("ExternalURL", value);
            }
        }

        /// <summary>
        /// Falls back to 3600 when no integer is stored under BuildSqlTimeout.
        /// </summary>
        public int Build_Sql_Timeout
        {
            get { return BaseSettingContext.FindGlobalValue_Int("BuildSqlTimeout").GetValueOrDefault(3600); }
            set { BaseSettingContext.SetGlobalValue_Int("BuildSqlTimeout", value); }
        }

        public string Chart_Row_Limit
        {
            // The current user's own ChartRowLimit takes precedence. Only when that lookup returns
            // null does the global ChartRowLimit apply.
            get { return BaseSettingContext.FindUserValue("ChartRowLimit", CurrentUserProvider.UserIdentifier.ID) ?? BaseSettingContext.GetGlobalSettingValueOrDefault("ChartRowLimit"); }
        }

        public string CRM_Account_Url
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("DorlavexCRM:AccountURL"); }
        }

        public string CRM_Dashboard_Url
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("DorlavexCRM:DashboardURL"); }
            set {
                SettingsAuthoriser.Authorise();
                BaseSettingContext.SetGlobalValue("DorlavexCRM:DashboardURL", value);
            }
        }

        /// <summary>
        /// Stored as text in exact yyyy-MM-dd form. Any other text, including empty, reads back as
        /// null rather than throwing.
        /// </summary>
        public DateTime? CRM_Overdue_Date_Threshold
        {
            get
            {
                DateTime date;
                // Parsing uses the invariant culture and an exact pattern. For example
                // "2024-03-05" parses, while "05/03/2024" or "2024-3-5" gives null.
                if (!DateTime.TryParseExact(BaseSettingContext.GetGlobalSettingValueOrDefault("DorlavexCRM:OverdueDateThreshold"), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    return null;
                }
                else
                {
                    return date;
                }
            }
            // A null assignment is stored as an empty string, which the getter's exact parse
            // rejects, so it reads back as null.
            set { BaseSettingContext.SetGlobalValue("DorlavexCRM:OverdueDateThreshold", value.HasValue ? value.Value.ToString("yyyy-MM-dd") : string.Empty); }
        }

        /// <summary>
        /// Defaults to false when the key is absent.
        /// </summary>
        public bool CRM_OverwriteExistingValues
        {
            get { return BaseSettingContext.FindGlobalValue_Bool("DorlavexCRM:OverwriteExistingValues", false); }
            set { BaseSettingContext.SetGlobalValue_Bool("DorlavexCRM:OverwriteExistingValues", value); }
        }

        /// <summary>
        /// Reads the IntegrationTimeout key, not one named after the property.
        /// </summary>
        public int Custom_Action_Timeout
        {
            get {
                int? value = BaseSettingContext.FindGlobalValue_Int("IntegrationTimeout");

                // Zero is accepted as a stored value. Only missing or negative values fall back: a
                // stored -5 reads as 90, while a stored 0 reads as 0.
                if (value != null && value.Value >= 0)
                {
                    return value.Value;
                }

                return SystemSettingRepository.DEFAULT_CUSTOM_ACTION_TIMEOUT;
            }
            set { BaseSettingContext.SetGlobalValue_Int("IntegrationTimeout", value); }
        }

        /// <summary>
        /// Treats blank and whitespace-only prefixes as no prefix at all, returning null instead.
        /// </summary>
        public string DatabasePrefix
        {
            get
            {
                string value = BaseSettingContext.GetGlobalSettingValueOrDefault("DatabasePrefix");
                return string.IsNullOrWhiteSpace(value) ? null : value;
            }
            // Trims before storing, so "  abc " is saved as "abc". A null value passes through as
            // null because of the null-conditional call.
            set { BaseSettingContext.SetGlobalValue("DatabasePrefix", value?.Trim()); }
        }

        /// <summary>
        /// A missing value reads as 999.
        /// </summary>
        public int DaysOfInactivityUntilDatabaseSuspension
        {
            get { return BaseSettingContext.FindGlobalValue_Int("DaysOfInactivityUntilDatabaseSuspension").GetValueOrDefault(DEFAULT_DAYS_OF_INACTIVITY_UNTIL_DATABASE_SUSPENSION); }
            set { BaseSettingContext.SetGlobalValue_Int("DaysOfInactivityUntilDatabaseSuspension", value); }
        }

        /// <summary>
        /// The five compression getters below share one pattern: a case-insensitive Enum.TryParse
        /// of the stored text, returning DataCompressionType.Default when parsing fails.
        /// </summary>
        public DataCompressionType DataCompressionType_BuildDBAncillaryTables
        {
            get {
                // Case-insensitive parsing means "page" and "PAGE" give the same member.
                // Enum.TryParse also accepts numeric text, so a stored number is converted to that
                // underlying value.
                if (!Enum.TryParse(BaseSettingContext.GetGlobalSettingValueOrDefault("DataCompressionType_BuildDBAncillaryTables"), true, out DataCompressionType parsedValue))
                {
                    return DataCompressionType.Default;
                }

                return parsedValue;
            }
        }

        /// <summary>
        /// Same parse-or-Default rule as the ancillary tables setting, under its own key.
        /// </summary>
        public DataCompressionType DataCompressionType_BuildDBIndexedViews
        {
            get
            {
                if (!Enum.TryParse(BaseSettingContext.GetGlobalSettingValueOrDefault("DataCompressionType_BuildDBIndexedViews"), true, out DataCompressionType parsedValue))
                {
                    return DataCompressionType.Default;
                }

                return parsedValue;
            }
        }

        /// <summary>
        /// Same parse-or-Default rule, keyed for quanta period tables.
        /// </summary>
        public DataCompressionType DataCompressionType_BuildDBQuantaPeriodTables
        {
            get
            {
                if (!Enum.TryParse(BaseSettingContext.GetGlobalSettingValueOrDefault("DataCompressionType_BuildDBQuantaPeriodTables"), true, out DataCompressionType parsedValue))
                {
                    return DataCompressionType.Default;
                }

                return parsedValue;
            }
        }

        /// <summary>
        /// Same parse-or-Default rule, keyed for quanta tables.
        /// </summary>
        public DataCompressionType DataCompressionType_BuildDBQuantaTables
        {
            get
            {
                if (!Enum.TryParse(BaseSettingContext.GetGlobalSettingValueOrDefault("DataCompressionType_BuildDBQuantaTables"), true, out DataCompressionType parsedValue))
                {
                    return DataCompressionType.Default;
                }

                return parsedValue;
            }
        }

        /// <summary>
        /// Same parse-or-Default rule, keyed for sync item tables.
        /// </summary>
        public DataCompressionType DataCompressionType_SyncDBItemTables
        {
            get
            {
                if (!Enum.TryParse(BaseSettingContext.GetGlobalSettingValueOrDefault("DataCompressionType_SyncDBItemTables"), true, out DataCompressionType parsedValue))
                {
                    return DataCompressionType.Default;
                }

                return parsedValue;
            }
        }

        public string Debtor_ID
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("DebtorID"); }
            set { BaseSettingContext.SetGlobalValue("DebtorID", value); }
        }

        public string Debug
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("Debug"); }
            set { BaseSettingContext.SetGlobalValue("Debug", value); }
        }

        public string Default_Country
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("DefaultCountry"); }
            set { BaseSettingContext.SetGlobalValue("DefaultCountry", value); }
        }

        public string Default_Language
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("DefaultLanguage"); }
            set { BaseSettingContext.SetGlobalValue("DefaultLanguage", value); }
        }

        /// <summary>
        /// Falls back to SpreadsheetNumberColumnHandling.Strict instead of a Default member when
        /// the stored text is missing or is not a member name. Matching ignores case.
        /// </summary>
        public SpreadsheetNumberColumnHandling DesignerUpload_SpreadsheetNumberColumnHandling
        {
            get
            {
                if (!Enum.TryParse(BaseSettingContext.GetGlobalSettingValueOrDefault("DesignerUpload_SpreadsheetNumberColumnHandling"), true, out SpreadsheetNumberColumnHandling parsedValue))
                {
                    return SpreadsheetNumberColumnHandling.Strict;
                }

                return parsedValue;
            }
        }

        public string Disable_Remember_Me
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("DisableRememberMe"); }
            set { BaseSettingContext.SetGlobalValue("DisableRememberMe", value); }
        }

        public string Domain
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("Domain"); }
            set { BaseSettingContext.SetGlobalValue("Domain", value); }
        }

        public string Dynamic_Logo_Path
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("DynamicLogoPath"); }
            set { BaseSettingContext.SetGlobalValue("DynamicLogoPath", value); }
        }

        public string Dynamic_Logo_Collapsed_Path
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("DynamicLogoCollapsedPath"); }
            set { BaseSettingContext.SetGlobalValue("DynamicLogoCollapsedPath", value); }
        }

        /// <summary>
        /// The setter passes encrypted: true to the context, while the getter uses the same plain
        /// lookup as other string settings.
        /// </summary>
        public string EtlSqlUserPassword
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("EtlSqlUserPassword"); }
            set { BaseSettingContext.SetGlobalValue("EtlSqlUserPassword", value, encrypted: true); }
        }

        public string EtlSqlUserUsername
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("EtlSqlUserUsername"); }
            set { BaseSettingContext.SetGlobalValue("EtlSqlUserUsername", value); }
        }

        /// <summary>
        /// Nullable: the getter returns the context's lookup directly, so an absent key surfaces as
        /// null instead of a default.
        /// </summary>
        public int? Export_Timeout_Minutes
        {
            get { return BaseSettingContext.FindGlobalValue_Int("ExportTimeoutMinutes"); }
            set { BaseSettingContext.SetGlobalValue_Int("ExportTimeoutMinutes", value.GetValueOrDefault()); }
        }

        public string External_Dashboard_CTA_URL
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("ExternalDashboardCTAURL"); }
            set { BaseSettingContext.SetGlobalValue("ExternalDashboardCTAURL", value); }
        }

        public bool External_Links
        {
            get { return BaseSettingContext.FindGlobalValue_Bool("ExternalLinks", false); }
            set { BaseSettingContext.SetGlobalValue_Bool("ExternalLinks", value); }
        }

        public string File_Upload_Directory
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("FileUploadDirectory"); }
            set { BaseSettingContext.SetGlobalValue("FileUploadDirectory", value); }
        }

        /// <summary>
        /// Read through the context's current-user lookup rather than by an explicit user ID. An
        /// empty result becomes null.
        /// </summary>
        public string FSAppBranchIdentifier
        {
            get
            {
                string value = BaseSettingContext.GetCurrentUserSettingValueOrDefault("FSAppBranchIdentifier");
                return string.IsNullOrEmpty(value) ? null : value;
            }
        }

        public string Geo_Cache_Limit
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("geoCacheLimit"); }
            set { BaseSettingContext.SetGlobalValue("geoCacheLimit", value); }
        }

        public string GlobalTranCount
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("TranCount"); }
            set { BaseSettingContext.SetGlobalValue("TranCount", value); }
        }

        public string GoogleMapsGeocodingAPIKey
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("GoogleMapsGeocodingAPIKey"); }
            set {
                SettingsAuthoriser.Authorise();
                BaseSettingContext.SetGlobalValue("GoogleMapsGeocodingAPIKey", value);
            }
        }

        /// <summary>
        /// Whitespace-only connection strings count as not configured. GetLDAP relies on this
        /// check.
        /// </summary>
        public bool IsLDAPConfigured
        {
            get { return !string.IsNullOrWhiteSpace(LDAP_Connection_String); }
        }

        /// <summary>
        /// Unlike the LDAP check, this uses IsNullOrEmpty, so a server value made only of spaces
        /// counts as configured.
        /// </summary>
        public bool IsSMTPConfigured
        {
            get { return !string.IsNullOrEmpty(SMTP_Server); }
        }

        /// <summary>
        /// Defaults to false when the key is absent.
        /// </summary>
        public bool JITUsersEnabled
        {
            get { return BaseSettingContext.FindGlobalValue_Bool("JITUsersEnabled", false); }
            set { BaseSettingContext.SetGlobalValue_Bool("JITUsersEnabled", value); }
        }

        /// <summary>
        /// An empty stored template reads as null. The setter stores the value exactly as given.
        /// </summary>
        public string DefaultUserTemplate
        {
            get
            {
                string value = BaseSettingContext.GetGlobalSettingValueOrDefault("DefaultUserTemplate");
                return string.IsNullOrEmpty(value) ? null : value;
            }
            set { BaseSettingContext.SetGlobalValue("DefaultUserTemplate", value); }
        }

        /// <summary>
        /// This key and the other LDAP settings feed GetLDAP. All four setters are guarded by the
        /// authoriser.
        /// </summary>
        public string LDAP_Connection_String
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("LDAPConnectionString"); }
            set {
                SettingsAuthoriser.Authorise();
                BaseSettingContext.SetGlobalValue("LDAPConnectionString", value);
            }
        }

        public string LDAP_Group
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("LDAPGroup"); }
            set {
                SettingsAuthoriser.Authorise();
                BaseSettingContext.SetGlobalValue("LDAPGroup", value);
            }
        }

        /// <summary>
        /// Guarded and written with encrypted: true.
        /// </summary>
        public string LDAP_Password
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("LDAPPassword"); }
            set {
                SettingsAuthoriser.Authorise();
                BaseSettingContext.SetGlobalValue("LDAPPassword", value, encrypted: true);
            }
        }

        public string LDAP_Username
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("LDAPUsername"); }
            set {
                SettingsAuthoriser.Authorise();
                BaseSettingContext.SetGlobalValue("LDAPUsername", value);
            }
        }

        public bool Legacy_SMTP
        {
            get { return BaseSettingContext.FindGlobalValue_Bool("LegacySmtp", false); }
            set { BaseSettingContext.SetGlobalValue_Bool("LegacySmtp", value); }
        }
        public string Log_Query
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("LogQuery"); }
            set { BaseSettingContext.SetGlobalValue("LogQuery", value); }
        }

        public string Marketing_Panel_Image_URL
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("MarketingPanelImageURL"); }
            set {
                SettingsAuthoriser.Authorise();
                BaseSettingContext.SetGlobalValue("MarketingPanelImageURL", value);
            }
        }

        public string Marketing_Panel_Target_URL
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("MarketingPanelTargetURL"); }
            set {
                SettingsAuthoriser.Authorise();
                BaseSettingContext.SetGlobalValue("MarketingPanelTargetURL", value);
            }
        }

        /// <summary>
        /// The password policy integers below default to 0 when unset, so an unset rule imposes no
        /// minimum in IsPasswordValid.
        /// </summary>
        public int PasswordAutomaticExpiry
        {
            get { return BaseSettingContext.FindGlobalValue_Int("PasswordAutomaticExpiry").GetValueOrDefault(); }
            set { BaseSettingContext.SetGlobalValue_Int("PasswordAutomaticExpiry", value); }
        }

        public bool PasswordCannotBeUserName
        {
            get { return BaseSettingContext.FindGlobalValue_Bool("PasswordCannotBeUserName", false); }
            set { BaseSettingContext.SetGlobalValue_Bool("PasswordCannotBeUserName", value); }
        }

        public bool PasswordChangePrevention
        {
            get { return BaseSettingContext.FindGlobalValue_Bool("PasswordChangePrevention", false); }
            set { BaseSettingContext.SetGlobalValue_Bool("PasswordChangePrevention", value); }
        }

        public int PasswordMinimumLength
        {
            get { return BaseSettingContext.FindGlobalValue_Int("PasswordMinimumLength").GetValueOrDefault(); }
            set { BaseSettingContext.SetGlobalValue_Int("PasswordMinimumLength", value); }
        }

        public int PasswordMinimumNumberOfNumbers
        {
            get { return BaseSettingContext.FindGlobalValue_Int("PasswordMinimumNumberOfNumbers").GetValueOrDefault(); }
            set { BaseSettingContext.SetGlobalValue_Int("PasswordMinimumNumberOfNumbers", value); }
        }

        public int PasswordMinimumNumberOfSpecialCharacters
        {
            get { return BaseSettingContext.FindGlobalValue_Int("PasswordMinimumNumberOfSpecialCharacters").GetValueOrDefault(); }
            set { BaseSettingContext.SetGlobalValue_Int("PasswordMinimumNumberOfSpecialCharacters", value); }
        }

        public int PasswordMinimumNumberOfUpperCaseLetters
        {
            get { return BaseSettingContext.FindGlobalValue_Int("PasswordMinimumNumberOfUpperCaseLetters").GetValueOrDefault(); }
            set { BaseSettingContext.SetGlobalValue_Int("PasswordMinimumNumberOfUpperCaseLetters", value); }
        }

        public string PasswordResetEmailBody
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("PasswordResetEmailBody"); }
            set { BaseSettingContext.SetGlobalValue("PasswordResetEmailBody", value); }
        }

        /// <summary>
        /// Missing defaults to 5 years, and the result is clamped to at least 1. A stored 0 or -3
        /// reads as 1, and a stored 8 reads as 8.
        /// </summary>
        public int PeriodDialogAdditionalYears
        {
            get { return Math.Max(BaseSettingContext.FindGlobalValue_Int("PeriodDialogAdditionalYears").GetValueOrDefault(5), 1); }
        }

        /// <summary>
        /// Written with encrypted: true, read through the plain getter like the ETL password.
        /// </summary>
        public string QuerySqlUser_Password
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("QuerySqlUserPassword"); }
            set { BaseSettingContext.SetGlobalValue("QuerySqlUserPassword", value, encrypted: true); }
        }

        public string QuerySqlUser_Username
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("QuerySqlUserUsername"); }
            set { BaseSettingContext.SetGlobalValue("QuerySqlUserUsername", value); }
        }

        /// <summary>
        /// A missing value reads as 100. Stored values, including negatives, are returned as they
        /// are, with no range check.
        /// </summary>
        public int Real_Time_Record_Limit
        {
            get { return BaseSettingContext.FindGlobalValue_Int("RealTimeRecordLimit").GetValueOrDefault(SystemSettingRepository.DEFAULT_REAL_TIME_RECORD_LIMIT); }
            set { BaseSettingContext.SetGlobalValue_Int("RealTimeRecordLimit", value); }
        }

        /// <summary>
        /// Per current user, with empty mapped to null, the same as the FS app identifier.
        /// </summary>
        public string RebatesAppBranchIdentifier
        {
            get
            {
                string value = BaseSettingContext.GetCurrentUserSettingValueOrDefault("RebatesAppBranchIdentifier");
                return string.IsNullOrEmpty(value) ? null : value;
            }
        }

        public string Rebates_Url
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("RebatesURL"); }
            set { BaseSettingContext.SetGlobalValue("RebatesURL", value); }
        }

        /// <summary>
        /// Read-only, and unlike most flags here it defaults to true when the key is absent.
        /// </summary>
        public bool RestrictDorlavexUserAccess
        {
            get { return BaseSettingContext.FindGlobalValue_Bool("Feature_RestrictDorlavexUserAccess", true); }
        }

        public bool SAML_Enabled
        {
            get { return BaseSettingContext.FindGlobalValue_Bool("SAMLEnabled", false); }
            set { BaseSettingContext.SetGlobalValue_Bool("SAMLEnabled", value); }
        }

        /// <summary>
        /// The property name differs from its key: it maps to "SAMLForced".
        /// </summary>
        public bool Enhanced_Saml_Security
        {
            get { return BaseSettingContext.FindGlobalValue_Bool("SAMLForced", false); }
            set { BaseSettingContext.SetGlobalValue_Bool("SAMLForced", value); }
        }

        public string SAML_IDP_Display_Name
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SAML_IDPDisplayName"); }
            set {
                SettingsAuthoriser.Authorise();
                BaseSettingContext.SetGlobalValue("SAML_IDPDisplayName", value);
            }
        }

        public string SAML_IDP_Entity_ID
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SAML_IDPEntityID"); }
            set {
                SettingsAuthoriser.Authorise();
                BaseSettingContext.SetGlobalValue("SAML_IDPEntityID", value);
            }
        }

        public string SAML_IDP_Single_Sign_On_Service_Url
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SAML_IDPSingleSignOnServiceUrl"); }
            set {
                SettingsAuthoriser.Authorise();
                BaseSettingContext.SetGlobalValue("SAML_IDPSingleSignOnServiceUrl", value);
            }
        }

        public string SAML_IDP_X509_Certificate
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SAML_IDPX509Cert"); }
            set {
                SettingsAuthoriser.Authorise();
                BaseSettingContext.SetGlobalValue("SAML_IDPX509Cert", value);
            }
        }

        public bool Send_Health_Check
        {
            get { return BaseSettingContext.FindGlobalValue_Bool("SendHealthCheck", false); }
            set { BaseSettingContext.SetGlobalValue_Bool("SendHealthCheck", value); }
        }

        public string Service_URL
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("ServiceURL").TrimEnd('/') + '/'; }
            set { BaseSettingContext.SetGlobalValue("ServiceURL", value); }
        }

        /// <summary>
        /// Per-user flag that defaults to expanded.
        /// </summary>
        public bool IsSideNavMenuExpanded
        {
            get {
                string value = BaseSettingContext.GetCurrentUserSettingValueOrDefault("SideNavMenuExpanded");

                // bool.TryParse accepts "true" or "false" in any letter case. Blank or other text
                // falls through to true.
                if (!string.IsNullOrWhiteSpace(value) && bool.TryParse(value, out bool result))
                {
                    return result;
                }

                return true;
            }
        }

        public string SMTP_From_Address
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SMTPFromAddress"); }
            set { BaseSettingContext.SetGlobalValue("SMTPFromAddress", value); }
        }

        public string SMTP_From_Name
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SMTPFromName"); }
            set { BaseSettingContext.SetGlobalValue("SMTPFromName", value); }
        }

        /// <summary>
        /// Written with encrypted: true.
        /// </summary>
        public string SMTP_Password
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SMTPPassword"); }
            set { BaseSettingContext.SetGlobalValue("SMTPPassword", value, encrypted: true); }
        }

        /// <summary>
        /// The getter returns null when no port is stored. The setter stores the value's integer
        /// directly.
        /// </summary>
        public int? SMTP_Port
        {
            get { return BaseSettingContext.FindGlobalValue_Int("SMTPPort"); }
            set { BaseSettingContext.SetGlobalValue_Int("SMTPPort", value.Value); }
        }

        public string SMTP_Server
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SMTPServer"); }
            set { BaseSettingContext.SetGlobalValue("SMTPServer", value); }
        }

        public bool SMTP_SSL
        {
            get { return BaseSettingContext.FindGlobalValue_Bool("SMTPSSL", false); }
            set { BaseSettingContext.SetGlobalValue_Bool("SMTPSSL", value); }
        }

        public string SMTP_Username
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SMTPUsername"); }
            set { BaseSettingContext.SetGlobalValue("SMTPUsername", value); }
        }

        public string Splash_Url
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SplashURL"); }
            set { BaseSettingContext.SetGlobalValue("SplashURL", value); }
        }

        public string Subscriptions_Job_ID
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SubscriptionsJobID"); }
            set { BaseSettingContext.SetGlobalValue("SubscriptionsJobID", value); }
        }

        public string Sync_Download_URL
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SyncDownloadURL"); }
        }

        public string Sync_Files_Location
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SyncFilesLocation"); }
            set { BaseSettingContext.SetGlobalValue("SyncFilesLocation", value); }
        }

        public string Sync_S3_Base_Path
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SyncS3BasePath"); }
            set { BaseSettingContext.SetGlobalValue("SyncS3BasePath", value); }
        }

        public string Sync_S3_Bucket
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SyncS3Bucket"); }
            set { BaseSettingContext.SetGlobalValue("SyncS3Bucket", value); }
        }

        public string Sync_S3_Config_Bucket
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SyncS3ConfigBucket"); }
            set { BaseSettingContext.SetGlobalValue("SyncS3ConfigBucket", value); }
        }

        public string Sync_S3_Logs_Bucket
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SyncS3LogsBucket"); }
            set { BaseSettingContext.SetGlobalValue("SyncS3LogsBucket", value); }
        }

        public string Sync_S3_Region
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SyncS3Region"); }
            set { BaseSettingContext.SetGlobalValue("SyncS3Region", value); }
        }

        public bool SyncSSOUsersEnabled
        {
            get { return BaseSettingContext.FindGlobalValue_Bool("SyncSSOUsersEnabled", false); }
            set { BaseSettingContext.SetGlobalValue_Bool("SyncSSOUsersEnabled", value); }
        }

        public string Sync_Storage_Provider
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SyncStorageProvider"); }
            set { BaseSettingContext.SetGlobalValue("SyncStorageProvider", value); }
        }

        public string Temp_Files_Location
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("TempFilesLocation"); }
            set { BaseSettingContext.SetGlobalValue("TempFilesLocation", value); }
        }

        public bool Text_Widgets_Enable_Html
        {
            get { return BaseSettingContext.FindGlobalValue_Bool("TextWidgetsEnableHTML", false); }
            set { BaseSettingContext.SetGlobalValue_Bool("TextWidgetsEnableHTML", value); }
        }

        /// <summary>
        /// Read-only, with 60 when no value is stored.
        /// </summary>
        public int Timeout
        {
            get { return BaseSettingContext.FindGlobalValue_Int("Timeout").GetValueOrDefault(60); }
        }

        /// <summary>
        /// Prefers the per-user TranCount. The global TranCount is used only when the user lookup
        /// returns null.
        /// </summary>
        public string UserOrGlobalTranCount
        {
            get { return UserTranCount ?? GlobalTranCount; }
        }

        public string UserPilotTokenOverride
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("UserPilotTokenOverride"); }
        }

        /// <summary>
        /// Looks up the same "TranCount" key as GlobalTranCount, but scoped to the current user's
        /// ID.
        /// </summary>
        public string UserTranCount
        {
            get { return BaseSettingContext.FindUserValue("TranCount", CurrentUserProvider.UserIdentifier.ID); }
        }

        public string Send_Details_Username_Email_Body
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SendDetailsUsernameEmailBody"); }
            set { BaseSettingContext.SetGlobalValue("SendDetailsUsernameEmailBody", value); }
        }

        public string Send_Details_Password_Email_Body
        {
            get { return BaseSettingContext.GetGlobalSettingValueOrDefault("SendDetailsPasswordEmailBody"); }
            set { BaseSettingContext.SetGlobalValue("SendDetailsPasswordEmailBody", value); }
        }

        /// <summary>
        /// Read and written as a typed list through the context's list methods rather than as a
        /// single string.
        /// </summary>
        public IList<string> EtlDorlavexConnectPrivateAllowList
        {
            get { return BaseSettingContext.FindGlobalValue_List<string>("ETL_DorlavexConnect_PrivateAllowList"); }
            set { BaseSettingContext.SetGlobalValue_List<string>("ETL_DorlavexConnect_PrivateAllowList", value); }
        }

        /// <summary>
        /// The store behind every property. Each getter and setter calls it directly, with no
        /// caching in this class.
        /// </summary>
        private IBaseSettingContext BaseSettingContext { get; }

        private IUserIdentifierProvider CurrentUserProvider { get; }

        private ISettingsAuthoriser SettingsAuthoriser { get; }

        /// <summary>
        /// Builds the LDAP object from the four stored LDAP settings, reading each through its
        /// property.
        /// </summary>
        public LDAP GetLDAP()
        {
            // Fails fast with NotConfiguredException when the connection string is blank, so no
            // LDAP object is built without one.
            if (!IsLDAPConfigured)
            {
                throw new NotConfiguredException("LDAP_AUTHENTICATION_NOT_CONFIGURED");
            }
            return new LDAP(LDAP_Connection_String, LDAP_Username, LDAP_Password, LDAP_Group);
        }

        /// <summary>
        /// Checks a candidate password against the policy settings and returns false at the first
        /// rule it fails. Every minimum reads its setting afresh on each call.
        /// </summary>
        public bool IsPasswordValid(string password, string username)
        {
            int? NumOfUpperCaseCharacters = 0;
            int? NumOfNumericCharacters = 0;
            int? NumOfSpecialCharacters = 0;

            // Each character falls into at most one bucket: upper case first, then numeric, then
            // anything that is not lower case counts as special. Spaces and punctuation are
            // special, and lower-case letters count nowhere. For example "Abc12!" gives upper 1,
            // numeric 2, special 1.
            foreach (char character in password)
            {
                if (Char.IsUpper(character))
                {
                    NumOfUpperCaseCharacters++;
                }
                else if (Char.IsNumber(character))
                {
                    NumOfNumericCharacters++;
                }
                else if (!Char.IsLower(character))
                {
                    NumOfSpecialCharacters++;
                }
            }

            // Length is compared after counting. With a minimum of 8, "Abc12!" (length 6) fails
            // here even though its counts might pass.
            if (password.Length < PasswordMinimumLength)
            {
                return false;
            }

            if (NumOfUpperCaseCharacters < PasswordMinimumNumberOfUpperCaseLetters)
            {
                return false;
            }

            if (NumOfNumericCharacters < PasswordMinimumNumberOfNumbers)
            {
                return false;
            }

            if (NumOfSpecialCharacters < PasswordMinimumNumberOfSpecialCharacters)
            {
                return false;
            }

            // The username is read only when this rule is on. The comparison ignores leading and
            // trailing spaces and letter case, so " Admin " matches "admin".
            if (PasswordCannotBeUserName)
            {
                if (password.Trim().ToLower() == username.Trim().ToLower())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The key is built per project: project 42 reads "Rebates_ChildNotBasedOnParent_42", and a
        /// missing key gives false.
        /// </summary>
        public bool Rebates_ChildNotBasedOnParentForProjectID(int projectID)
        {
            return BaseSettingContext.FindGlobalValue_Bool($"Rebates_ChildNotBasedOnParent_{projectID}", false);
        }
    }
}
