/*
 * Implements ISystemSettingRepository with plain auto-properties and no storage behind them. A
 * test sets exactly the values the code under test should see and reads back whatever that code
 * assigns. Unset properties keep the language defaults: null for strings, lists and nullable
 * types, 0 for ints, false for bools and the zero value for enums. The three methods throw
 * NotSupportedException, so code that calls them fails the test instead of getting an invented
 * answer.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Constants.ETL;
using Dorlavex.Master.Repositories;
using Dorlavex.Sync.Client;

namespace Dorlavex.Tests.Master
{
    /// <summary>
    /// System settings held in memory: every value settable, methods not used by the tests throw.
    /// </summary>
    internal class SystemSettingsStub : ISystemSettingRepository
    {
        /// <summary>
        /// Setters here never consult an authoriser, unlike SystemSettingRepository's guarded
        /// Application_Url. A test can write any property without permission checks.
        /// </summary>
        public string AccountTimeoutEmailBody { get; set; }
        public string AdminEmailAddress { get; set; }
        public int AllowedFailedLoginAttempts { get; set; }
        public string Application_Url { get; set; }
        public int Build_Sql_Timeout { get; set; }
        public string Chart_Row_Limit { get; set; }
        public string CRM_Account_Url { get; set; }
        public string CRM_Dashboard_Url { get; set; }
        /// <summary>
        /// Null unless a test assigns a date; being nullable, an unset value differs from any real
        /// date.
        /// </summary>
        public DateTime? CRM_Overdue_Date_Threshold { get; set; }
        public bool CRM_OverwriteExistingValues { get; set; }
        public int Custom_Action_Timeout { get; set; }
        public string DatabasePrefix { get; set; }
        public int DaysOfInactivityUntilDatabaseSuspension { get; set; }
        /// <summary>
        /// Enum-typed, so an unset value is the enum's zero value rather than null; the same holds
        /// for the other compression and spreadsheet settings.
        /// </summary>
        public DataCompressionType DataCompressionType_BuildDBAncillaryTables { get; set; }
        public DataCompressionType DataCompressionType_BuildDBIndexedViews { get; set; }
        public DataCompressionType DataCompressionType_BuildDBQuantaPeriodTables { get; set; }
        public DataCompressionType DataCompressionType_BuildDBQuantaTables { get; set; }
        public DataCompressionType DataCompressionType_SyncDBItemTables { get; set; }
        public string Debtor_ID { get; set; }
        public string Debug { get; set; }
        public string Default_Country { get; set; }
        public string Default_Language { get; set; }
        public SpreadsheetNumberColumnHandling DesignerUpload_SpreadsheetNumberColumnHandling { get; set; }
        public string Disable_Remember_Me { get; set; }
        public string Domain { get; set; }
        public string Dynamic_Logo_Path { get; set; }
        public string Dynamic_Logo_Collapsed_Path { get; set; }
        /// <summary>
        /// Credentials here are ordinary strings with no encryption or masking, and whatever a test
        /// assigns is returned as is.
        /// </summary>
        public string EtlSqlUserPassword { get; set; }
        public string EtlSqlUserUsername { get; set; }
        /// <summary>
        /// Nullable, so an unset timeout reads as null, distinct from an explicit 0.
        /// </summary>
        public int? Export_Timeout_Minutes { get; set; }
        public string External_Dashboard_CTA_URL { get; set; }
        public bool External_Links { get; set; }
        public string File_Upload_Directory { get; set; }
        public string FSAppBranchIdentifier { get; set; }
        public string Geo_Cache_Limit { get; set; }
        public string GlobalTranCount { get; set; }
        public string GoogleMapsGeocodingAPIKey { get; set; }
        /// <summary>
        /// Independent of the LDAP_ properties below: setting the connection fields does not make
        /// this true, and a test that needs both must set both.
        /// </summary>
        public bool IsLDAPConfigured { get; set; }
        /// <summary>
        /// Likewise independent of the SMTP_ fields; a server and port being set does not make this
        /// true.
        /// </summary>
        public bool IsSMTPConfigured { get; set; }
        public bool JITUsersEnabled { get; set; }
        public string DefaultUserTemplate { get; set; }
        public string LDAP_Connection_String { get; set; }
        public string LDAP_Group { get; set; }
        public string LDAP_Password { get; set; }
        public string LDAP_Username { get; set; }
        public bool Legacy_SMTP { get; set; }
        public string Log_Query { get; set; }
        public string Marketing_Panel_Image_URL { get; set; }
        public string Marketing_Panel_Target_URL { get; set; }
        /// <summary>
        /// The password policy values are stored but never applied here, since IsPasswordValid
        /// throws. Tests of the policy itself use SystemSettingRepository over a store.
        /// </summary>
        public int PasswordAutomaticExpiry { get; set; }
        public bool PasswordCannotBeUserName { get; set; }
        public bool PasswordChangePrevention { get; set; }
        public int PasswordMinimumLength { get; set; }
        public int PasswordMinimumNumberOfNumbers { get; set; }
        public int PasswordMinimumNumberOfSpecialCharacters { get; set; }
        public int PasswordMinimumNumberOfUpperCaseLetters { get; set; }
        public string PasswordResetEmailBody { get; set; }
        public int PeriodDialogAdditionalYears { get; set; }
        public string QuerySqlUser_Password { get; set; }
        public string QuerySqlUser_Username { get; set; }
        public int Real_Time_Record_Limit { get; set; }
        public string RebatesAppBranchIdentifier { get; set; }
        public string Rebates_Url { get; set; }
        public bool RestrictDorlavexUserAccess { get; set; }
        public bool SAML_Enabled { get; set; }
        public bool Enhanced_Saml_Security { get; set; }
        public string SAML_IDP_Display_Name { get; set; }
        public string SAML_IDP_Entity_ID { get; set; }
        public string SAML_IDP_Single_Sign_On_Service_Url { get; set; }
        public string SAML_IDP_X509_Certificate { get; set; }
        public bool Send_Health_Check { get; set; }
        public string Service_URL { get; set; }
        public bool IsSideNavMenuExpanded { get; set; }
        public string SMTP_From_Address { get; set; }
        public string SMTP_From_Name { get; set; }
        public string SMTP_Password { get; set; }
        /// <summary>
        /// Null unless set, distinct from port 0.
        /// </summary>
        public int? SMTP_Port { get; set; }
        public string SMTP_Server { get; set; }
        public bool SMTP_SSL { get; set; }
        public string SMTP_Username { get; set; }
        public string Splash_Url { get; set; }
        public string Subscriptions_Job_ID { get; set; }
        public string Sync_Download_URL { get; set; }
        public string Sync_Files_Location { get; set; }
        public string Sync_S3_Base_Path { get; set; }
        public string Sync_S3_Bucket { get; set; }
        public string Sync_S3_Config_Bucket { get; set; }
        public string Sync_S3_Logs_Bucket { get; set; }
        public string Sync_S3_Region { get; set; }
        public bool SyncSSOUsersEnabled { get; set; }
        public string Sync_Storage_Provider { get; set; }
        public string Temp_Files_Location { get; set; }
        public bool Text_Widgets_Enable_Html { get; set; }
        public int Timeout { get; set; }
        public string UserOrGlobalTranCount { get; set; }
        public string UserPilotTokenOverride { get; set; }
        public string UserTranCount { get; set; }
        public string Send_Details_Username_Email_Body { get; set; }
        public string Send_Details_Password_Email_Body { get; set; }
        /// <summary>
        /// Null until assigned, not an empty list, so code that iterates it needs a test to provide
        /// one.
        /// </summary>
        public IList<string> EtlDorlavexConnectPrivateAllowList { get; set; }
        /// <summary>
        /// global:: makes Shared resolve from the root namespace rather than against the enclosing
        /// Dorlavex namespaces. The method throws, so code that builds an LDAP object from these
        /// settings can't be exercised through this stub.
        /// </summary>
        public global::Shared.Security.LDAP GetLDAP() => throw new NotSupportedException();
        /// <summary>
        /// Throws rather than answering from the Password properties above, whatever they hold.
        /// </summary>
        public bool IsPasswordValid(string password, string username) => throw new NotSupportedException();
        /// <summary>
        /// Throws for every project ID.
        /// </summary>
        public bool Rebates_ChildNotBasedOnParentForProjectID(int projectID) => throw new NotSupportedException();
    }
}
