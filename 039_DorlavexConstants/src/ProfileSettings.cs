/*
 * Holds the string keys of profile settings, grouped by name prefix into administration,
 * authorisation, budgeting, CRM, dashboard, file upload, financial statement and query entries. A
 * parent key such as "Administration", "BudgetingAndForecasting" or "FileUpload" is often reused,
 * followed by an underscore, as the start of its child keys. Several values do not follow their
 * constant names, so trace a setting by its value rather than by its constant. All members are
 * const, so their values are copied into referencing assemblies at compile time, and changing a
 * value means rebuilding those assemblies too.
 */
namespace Dorlavex.Constants
{
    public static class ProfileSettings
    {
        public const string ADMINISTRATION = "Administration";
        public const string ADMINISTRATION_CONFIGURATION = "Administration_Configuration";

        /// <summary>
        /// The value says "Integrations", not "CustomActions", so a search for the constant's
        /// wording will not find the stored key.
        /// </summary>
        public const string ADMINISTRATION_CUSTOM_ACTIONS = "Administration_Integrations";

        public const string ADMINISTRATION_DASHBOARDS = "Administration_Dashboards";
        public const string ADMINISTRATION_DATABASES = "Administration_Databases";
        public const string ADMINISTRATION_FAVOURITES = "Administration_Favourites";
        public const string ADMINISTRATION_FAVOURITES_TESTING = "Administration_FavouritesTesting";

        public const string ADMINISTRATION_FOLDERS = "Administration_Folders";
        public const string ADMINISTRATION_LOGS = "Administration_Logs";
        public const string ADMINISTRATION_LOGS_AUDIT = "Administration_LogsAudit";

        /// <summary>
        /// The value carries an extra "Custom" word: "Administration_CustomPeriodTypes".
        /// </summary>
        public const string ADMINISTRATION_PERIODTYPES = "Administration_CustomPeriodTypes";

        /// <summary>
        /// The constant name does not match its value "Administration_DorlavexCRM"; only the value
        /// is what gets stored and compared.
        /// </summary>
        public const string ADMINISTRATION_PHOCASCRM = "Administration_DorlavexCRM";
        public const string ADMINISTRATION_PHOCASCONNECT = "Administration_DorlavexConnect";

        public const string ADMINISTRATION_PROFILES = "Administration_Profiles";
        public const string ADMINISTRATION_SETTINGS = "Administration_Settings";
        public const string ADMINISTRATION_SOLUTIONS = "Administration_Solutions";
        public const string ADMINISTRATION_SYNC = "Administration_Sync";
        public const string ADMINISTRATION_SYNC_VIEWS = "Administration_SyncViews";
        public const string ADMINISTRATION_ALLOW_PRIVILEGE_ESCALATION_VIA_PROFILES = "Administration_AllowPrivilegeEscalationViaProfiles";
        /// <summary>
        /// The value is "Administration_AllUsers", the unscoped user key. The group, team and
        /// territory keys below narrow it with "UsersInSameGroup", "UsersInSameTeam" and
        /// "UsersInSameTerritory".
        /// </summary>
        public const string ADMINISTRATION_USERS = "Administration_AllUsers";
        public const string ADMINISTRATION_USERS_DATABASEACCESS = "Administration_UsersDatabaseAccess";
        public const string ADMINISTRATION_USERS_GROUP = "Administration_UsersInSameGroup";
        public const string ADMINISTRATION_USERS_PROFILES = "Administration_UsersProfiles";

        public const string ADMINISTRATION_USERS_TEAM = "Administration_UsersInSameTeam";

        public const string ADMINISTRATION_USERS_TERRITORY = "Administration_UsersInSameTerritory";

        public const string ADMINISTRATION_WORKINGDAYS = "Administration_WorkingDays";

        /// <summary>
        /// Authorisation values carry no prefix at all, for example "ManageDashboards". The manage
        /// keys are plural, while the save keys below are singular ("SaveDashboard",
        /// "SaveFavourite").
        /// </summary>
        public const string AUTHORISATION_MANAGE_DASHBOARD = "ManageDashboards";
        public const string AUTHORISATION_MANAGE_FAVOURITE = "ManageFavourites";

        public const string AUTHORISATION_MANAGE_SUBSCRIPTIONS = "ManageSubscriptions";

        /// <summary>
        /// "ManageDashboardSubscriptions" is a separate string from "ManageSubscriptions" above, so
        /// each grants its own setting.
        /// </summary>
        public const string AUTHORISATION_MANAGE_DASHBOARD_SUBSCRIPTIONS = "ManageDashboardSubscriptions";
        public const string AUTHORISATION_SAVE_DASHBOARD = "SaveDashboard";
        public const string AUTHORISATION_SAVE_FAVOURITE = "SaveFavourite";

        public const string AUTHORISATION_SHARE_WITH_FOLDERS = "ShareWithFolders";
        public const string AUTHORISATION_SHARE_WITH_USERS = "ShareWithUsers";

        public const string AUTHORISATION_SUBSCRIBE = "Subscribe";
        /// <summary>
        /// The value is singular, "SubscribeDashboard", though the constant name ends in
        /// DASHBOARDS.
        /// </summary>
        public const string AUTHORISATION_SUBSCRIBE_TO_DASHBOARDS = "SubscribeDashboard";

        public const string BUDGETING_AND_FORECASTING = "BudgetingAndForecasting";
        /// <summary>
        /// Shows the parent-underscore-child form: "BudgetingAndForecasting" plus
        /// "_ManageBudgetsAndForecasts".
        /// </summary>
        public const string BUDGETING_AND_FORECASTING_MANAGE_BUDGETS_AND_FORECASTS = "BudgetingAndForecasting_ManageBudgetsAndForecasts";

        /// <summary>
        /// CRM_ACCESS is "DorlavexCRM" with no underscore, while the other CRM keys start with
        /// "CRM_".
        /// </summary>
        public const string CRM_ACCESS = "DorlavexCRM";

        /// <summary>
        /// Unlike CRM_ACCESS, these values start with "CRM_", for example "CRM_CreateAccount".
        /// </summary>
        public const string CRM_CREATE_ACCOUNT = "CRM_CreateAccount";
        public const string CRM_CREATE_CAMPAIGN = "CRM_CreateCampaign";
        public const string CRM_DELETE_ACCOUNT = "CRM_DeleteAccount";

        /// <summary>
        /// Dashboard feature values drop the prefix ("AnalyseWidgets", "RunAs", "TimedRefresh").
        /// Only DASHBOARDS has the value "Dashboards".
        /// </summary>
        public const string DASHBOARD_ANALYSE_WIDGETS = "AnalyseWidgets";
        public const string DASHBOARD_RUN_AS = "RunAs";
        public const string DASHBOARD_TIMED_REFRESH = "TimedRefresh";
        public const string DASHBOARDS = "Dashboards";
        public const string DATABASES = "Databases";
        public const string EXTERNAL_LINKS = "ExternalLinks";

        public const string COMMENTS = "Comments";

        public const string FAVOURITES = "Favourites";
        public const string FILE_UPLOAD = "FileUpload";
        /// <summary>
        /// Built from the parent key above: "FileUpload" + "_AllowFileUpload".
        /// </summary>
        public const string FILE_UPLOAD_ALLOW_FILE_UPLOAD = "FileUpload_AllowFileUpload";
        public const string FINANCIAL_STATEMENTS_MANAGE_CUSTOM_STATEMENTS = "FinancialStatements_ManageCustomStatements";
        /// <summary>
        /// Both financial statement values start with "FinancialStatements_", but no plain
        /// "FinancialStatements" key is declared here. This value also leaves out "Account":
        /// "FinancialStatements_AccessRestrictedTransactions".
        /// </summary>
        public const string FINANICAL_STATEMENTS_ACCESS_RESTRICTED_ACCOUNT_TRANSACTIONS = "FinancialStatements_AccessRestrictedTransactions";
        public const string DORLAVEX_REBATES = "DorlavexRebates";
        /// <summary>
        /// "Query" is not a prefix of the query keys that follow. Their values start directly with
        /// the feature, as in "ChangeFilter" or "Mode_Total".
        /// </summary>
        public const string QUERY = "Query";
        /// <summary>
        /// The value is "ChangeFilter", without the word Activity.
        /// </summary>
        public const string QUERY_CHANGE_ACTIVITY_FILTER = "ChangeFilter";
        public const string QUERY_CHANGE_DIMENSION = "ChangeDimension";
        public const string QUERY_CHANGE_MEASURES = "ChangeMeasures";
        public const string QUERY_CHANGE_OPTIONS = "ChangeOptions";
        public const string QUERY_CHANGE_PROPERTIES = "ChangeProperties";
        public const string QUERY_CHANGE_STREAM = "ChangeStream";
        public const string QUERY_CHOOSE_CUSTOM_PERIOD = "ChooseCustomPeriod";
        public const string QUERY_COUNT_MEASURES = "CountMeasures";

        public const string QUERY_COUNT_SUM_AVERAGE = "CountSumAverage";
        /// <summary>
        /// Export keys are "Export_" plus a format, but the case is not always that of ExportTypes.
        /// "Export_" + "CSV" gives "Export_CSV", which matches the key here, while "Export_" +
        /// "PRINT" gives "Export_PRINT", not "Export_Print".
        /// </summary>
        public const string QUERY_EXPORT_CLIPBOARD = "Export_Clipboard";
        public const string QUERY_EXPORT_CSV = "Export_CSV";
        public const string QUERY_EXPORT_EMAIL = "Export_Email";
        public const string QUERY_EXPORT_KML = "Export_KML";
        public const string QUERY_EXPORT_PDF = "Export_PDF";
        public const string QUERY_EXPORT_PRINT = "Export_Print";
        public const string QUERY_EXPORT_XLSX = "Export_XLSX";
        public const string QUERY_FOCUS_AND_RESET = "FocusAndReset";

        public const string QUERY_FORMAT_ACTUAL = "Format_Actual";

        public const string QUERY_FORMAT_DAILY_AVERAGE = "Format_DailyAverage";

        /// <summary>
        /// "FormatMeasures" has no underscore, so it does not share the "Format_" prefix of the
        /// format keys around it.
        /// </summary>
        public const string QUERY_FORMAT_MEASURES = "FormatMeasures";
        /// <summary>
        /// The value is "Format_Share", without the word Percent.
        /// </summary>
        public const string QUERY_FORMAT_PERCENT_SHARE = "Format_Share";
        public const string QUERY_HIDE_TOTAL = "HideTotal";
        /// <summary>
        /// The two kind keys are "Kind_Chart" and "Kind_Grid". "Kind_Any" appears further down.
        /// </summary>
        public const string QUERY_KIND_CHART = "Kind_Chart";

        public const string QUERY_KIND_GRID = "Kind_Grid";

        /// <summary>
        /// The value is singular, "LockSelection", though the constant name is plural.
        /// </summary>
        public const string QUERY_LOCK_SELECTIONS = "LockSelection";
        /// <summary>
        /// Mode keys share the "Mode_" prefix. "Mode_Any" and the other "_Any" values near the end
        /// also begin with it.
        /// </summary>
        public const string QUERY_MODE_CUSTOM = "Mode_Custom";

        public const string QUERY_MODE_MARKET = "Mode_Market";

        public const string QUERY_MODE_MARKET_VARIANCE = "Mode_MarketVariance";
        public const string QUERY_MODE_MATRIX = "Mode_Matrix";
        public const string QUERY_MODE_MATRIX_SHARE = "Mode_MatrixShare";
        public const string QUERY_MODE_MATRIX_VARIANCE = "Mode_MatrixVariance";
        public const string QUERY_MODE_MOVING = "Mode_Moving";

        public const string QUERY_MODE_PERIOD = "Mode_Period";
        public const string QUERY_MODE_PERIOD_STREAM = "Mode_PeriodStream";
        public const string QUERY_MODE_PERIOD_VARIANCE = "Mode_PeriodVariance";
        public const string QUERY_MODE_SEARCH = "Mode_Search";
        public const string QUERY_MODE_STREAM = "Mode_Stream";
        /// <summary>
        /// The SUMMARY constants map to "Mode_Company..." values, for example "Mode_CompanyMoving",
        /// not to "Mode_Summary...".
        /// </summary>
        public const string QUERY_MODE_SUMMARY_MOVING = "Mode_CompanyMoving";
        public const string QUERY_MODE_SUMMARY_PERIOD = "Mode_CompanyPeriod";
        public const string QUERY_MODE_SUMMARY_STREAM = "Mode_CompanyStream";
        public const string QUERY_MODE_SUMMARY_TOTAL = "Mode_CompanyTotal";
        public const string QUERY_MODE_TOTAL = "Mode_Total";
        public const string QUERY_MODE_TRANSACTION = "Mode_Transaction";
        public const string QUERY_MODE_VARIANCE = "Mode_Variance";
        public const string QUERY_MONTH_TO_DATE = "MonthToDate";
        public const string QUERY_SAVE_CUSTOM_PERIOD = "SaveCustomPeriod";
        public const string QUERY_SEARCH = "Search";
        public const string QUERY_SHOW_AVERAGE = "ShowAverage";
        public const string QUERY_SHOW_OTHERS = "ShowOthers";
        /// <summary>
        /// The keys from here on end in "_Any" and sit beside the specific export, format, kind and
        /// mode keys above.
        /// </summary>
        public const string QUERY_EXPORT_ANY = "Export_Any";
        public const string QUERY_FORMAT_ANY = "Format_Any";
        public const string QUERY_KIND_ANY = "Kind_Any";
        public const string QUERY_MODE_ANY = "Mode_Any";
        /// <summary>
        /// "Mode_Company_Any" has an underscore after Company, unlike "Mode_CompanyTotal" and the
        /// other company mode values.
        /// </summary>
        public const string QUERY_MODE_COMPANY_ANY = "Mode_Company_Any";
        public const string QUERY_MODE_MARKET_ANY = "Mode_Market_Any";
        public const string QUERY_MODE_MATRIX_ANY = "Mode_Matrix_Any";
        /// <summary>
        /// "Mode_NonCompany_Any" has no underscore between Non and Company.
        /// </summary>
        public const string QUERY_MODE_NON_COMPANY_ANY = "Mode_NonCompany_Any";
    }
}
