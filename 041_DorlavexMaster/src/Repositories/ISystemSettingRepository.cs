/*
 * Exposes each system setting as a typed property (string, int, nullable int or DateTime, bool,
 * enum or a string list) plus three methods. Members with a setter can be written through the
 * interface; those with only a getter, such as Timeout, AllowedFailedLoginAttempts and the five
 * DataCompressionType values, are read-only here.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Constants.ETL;
using Dorlavex.Sync.Client;
using Shared.Security;

namespace Dorlavex.Master.Repositories
{
    /// <summary>
    /// Typed access to the global (and, for a few, per-user) system settings.
    /// </summary>
    public interface ISystemSettingRepository
    {
        string AccountTimeoutEmailBody { get; set; }
        string AdminEmailAddress { get; set; }
        /// <summary>
        /// Read-only int, unlike the Password* limits further down, which all have setters.
        /// </summary>
        int AllowedFailedLoginAttempts { get; }
        string Application_Url { get; set; }
        int Build_Sql_Timeout { get; set; }
        /// <summary>
        /// Typed as string, not int like Real_Time_Record_Limit, so any numeric use must parse it.
        /// </summary>
        string Chart_Row_Limit { get; }
        string CRM_Account_Url { get; }
        string CRM_Dashboard_Url { get; set; }
        /// <summary>
        /// Nullable, so it can hold no date at all.
        /// </summary>
        DateTime? CRM_Overdue_Date_Threshold { get; set; }
        bool CRM_OverwriteExistingValues { get; set; }
        int Custom_Action_Timeout { get; set; }
        string DatabasePrefix { get; set; }
        int DaysOfInactivityUntilDatabaseSuspension { get; set; }
        /// <summary>
        /// Five read-only compression settings, each an enum value rather than text.
        /// </summary>
        DataCompressionType DataCompressionType_BuildDBAncillaryTables { get; }
        DataCompressionType DataCompressionType_BuildDBIndexedViews { get; }
        DataCompressionType DataCompressionType_BuildDBQuantaPeriodTables { get; }
        DataCompressionType DataCompressionType_BuildDBQuantaTables { get; }
        DataCompressionType DataCompressionType_SyncDBItemTables { get; }
        string Debtor_ID { get; set; }
        string Debug { get; set; }
        string Default_Country { get; set; }
        string Default_Language { get; set; }
        SpreadsheetNumberColumnHandling DesignerUpload_SpreadsheetNumberColumnHandling { get; }
        string Disable_Remember_Me { get; set; }
        string Domain { get; set; }
        string Dynamic_Logo_Path { get; set; }
        string Dynamic_Logo_Collapsed_Path { get; set; }
        string EtlSqlUserPassword { get; set; }
        string EtlSqlUserUsername { get; set; }
        /// <summary>
        /// Nullable, unlike Build_Sql_Timeout and Custom_Action_Timeout, so it can be left without
        /// a value.
        /// </summary>
        int? Export_Timeout_Minutes { get; set; }
        string External_Dashboard_CTA_URL { get; set; }
        bool External_Links { get; set; }
        string File_Upload_Directory { get; set; }
        string FSAppBranchIdentifier { get; }
        string Geo_Cache_Limit { get; set; }
        string GlobalTranCount { get; set; }
        string GoogleMapsGeocodingAPIKey { get; set; }
        /// <summary>
        /// Read-only flag with no setter, while LDAP_Connection_String, LDAP_Group, LDAP_Password
        /// and LDAP_Username can each be set.
        /// </summary>
        bool IsLDAPConfigured { get; }
        /// <summary>
        /// Read-only, while the SMTP_ values below can each be set.
        /// </summary>
        bool IsSMTPConfigured { get; }
        bool JITUsersEnabled { get; set; }
        string DefaultUserTemplate { get; set; }
        string LDAP_Connection_String { get; set; }
        string LDAP_Group { get; set; }
        string LDAP_Password { get; set; }
        string LDAP_Username { get; set; }
        bool Legacy_SMTP { get; set; }
        string Log_Query { get; set; }
        string Marketing_Panel_Image_URL { get; set; }
        string Marketing_Panel_Target_URL { get; set; }
        int PasswordAutomaticExpiry { get; set; }
        bool PasswordCannotBeUserName { get; set; }
        bool PasswordChangePrevention { get; set; }
        int PasswordMinimumLength { get; set; }
        int PasswordMinimumNumberOfNumbers { get; set; }
        int PasswordMinimumNumberOfSpecialCharacters { get; set; }
        int PasswordMinimumNumberOfUpperCaseLetters { get; set; }
        string PasswordResetEmailBody { get; set; }
        int PeriodDialogAdditionalYears { get; }
        string QuerySqlUser_Password { get; set; }
        string QuerySqlUser_Username { get; set; }
        int Real_Time_Record_Limit { get; set; }
        string RebatesAppBranchIdentifier { get; }
        string Rebates_Url { get; set; }
        bool RestrictDorlavexUserAccess { get; }
        bool SAML_Enabled { get; set; }
        bool Enhanced_Saml_Security { get; set; }
        string SAML_IDP_Display_Name { get; set; }
        string SAML_IDP_Entity_ID { get; set; }
        string SAML_IDP_Single_Sign_On_Service_Url { get; set; }
        string SAML_IDP_X509_Certificate { get; set; }
        bool Send_Health_Check { get; set; }
        string Service_URL { get; set; }
        bool IsSideNavMenuExpanded { get; }
        string SMTP_From_Address { get; set; }
        string SMTP_From_Name { get; set; }
        string SMTP_Password { get; set; }
        /// <summary>
        /// Nullable port: it can hold no value, unlike the other SMTP_ members, which are strings
        /// or a bool.
        /// </summary>
        int? SMTP_Port { get; set; }
        string SMTP_Server { get; set; }
        bool SMTP_SSL { get; set; }
        string SMTP_Username { get; set; }
        string Splash_Url { get; set; }
        string Subscriptions_Job_ID { get; set; }
        string Sync_Download_URL { get; }
        string Sync_Files_Location { get; set; }
        string Sync_S3_Base_Path { get; set; }
        string Sync_S3_Bucket { get; set; }
        string Sync_S3_Config_Bucket { get; set; }
        string Sync_S3_Logs_Bucket { get; set; }
        string Sync_S3_Region { get; set; }
        bool SyncSSOUsersEnabled { get; set; }
        string Sync_Storage_Provider { get; set; }
        string Temp_Files_Location { get; set; }
        bool Text_Widgets_Enable_Html { get; set; }
        int Timeout { get; }
        /// <summary>
        /// Read-only, as is UserTranCount, while GlobalTranCount has a setter.
        /// </summary>
        string UserOrGlobalTranCount { get; }
        string UserPilotTokenOverride { get; }
        string UserTranCount { get; }
        string Send_Details_Username_Email_Body { get; set; }
        string Send_Details_Password_Email_Body { get; set; }
        /// <summary>
        /// The only collection-valued setting; its setter takes a whole IList&lt;string&gt;.
        /// </summary>
        IList<string> EtlDorlavexConnectPrivateAllowList { get; set; }
        /// <summary>
        /// Returns an LDAP object in one call rather than exposing it as a property.
        /// </summary>
        LDAP GetLDAP();
        /// <summary>
        /// Takes the username as well as the password and returns only true or false, so callers
        /// get no reason for a rejection.
        /// </summary>
        bool IsPasswordValid(string password, string username);
        /// <summary>
        /// Takes a project ID, so unlike the other settings its answer can differ from project to
        /// project.
        /// </summary>
        bool Rebates_ChildNotBasedOnParentForProjectID(int projectID);
    }
}
