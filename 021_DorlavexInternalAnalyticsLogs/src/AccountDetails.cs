/*
 * Records an account's licence usage, licence allowances, SQL Server details and configuration
 * flags as one analytics event, all as strings. A caller either hands in a ready
 * AccountDetailsStructure or passes any of the 26 named arguments, which are copied into a new
 * structure. MetricsLogger.LogEvent then calls GetLogType to tag the event and PayloadToString to
 * write it as JSON.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class AccountDetails : IOrganisationEventLog
    {
        /// <summary>
        /// Static, so it is shared by every AccountDetails instance: assigning it elsewhere changes
        /// what GetLogType reports for all of them, including ones already built.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.ACCOUNT_DETAILS;
        public TypeEnum GetLogType()
        {
            return LogType;
        }
        /// <summary>
        /// Keeps the caller's structure by reference instead of copying it, so edits made to it
        /// after construction still show up in PayloadToString; passing null leaves LogStructure
        /// null.
        /// </summary>
        public AccountDetails(AccountDetailsStructure properties)
        {
            LogStructure = properties;
        }
        /// <summary>
        /// Every parameter defaults to null, so callers can name only what they have, as in new
        /// AccountDetails(accountID: "42", isDeleted: "false"), and the other 24 properties stay
        /// null; counts and flags are not parsed or range-checked here.
        /// </summary>
        public AccountDetails(string crmID = null, string debtorID = null, string accountID = null, string usedFullLicences = null, string usedViewerLicences = null, string usedCRMLicences = null, string usedRebatesLicences = null, string sqlServerEdition = null, string sqlServerInstanceName = null, string sqlServerName = null, string sqlServerVersion = null, string licenceName = null, string licenceKey = null, string licenceCount = null, string licenceCRMCount = null, string licenceFinancialStatements = null, string licenceRebatesCount = null, string licenceViewerCount = null, string coreOrganisationID = null, string version = null, string isMT = null, string isLDAPConfigured = null, string isCRMConfigured = null, string isRebatesConfigured = null, string hasSyncScripts = null, string isDeleted = null)
        {
            LogStructure = new AccountDetailsStructure
            {
                CrmID = crmID,
                DebtorID = debtorID,
                AccountID = accountID,
                UsedFullLicences = usedFullLicences,
                UsedViewerLicences = usedViewerLicences,
                UsedCRMLicences = usedCRMLicences,
                UsedRebatesLicences = usedRebatesLicences,
                SqlServerEdition = sqlServerEdition,
                SqlServerInstanceName = sqlServerInstanceName,
                SqlServerName = sqlServerName,
                SqlServerVersion = sqlServerVersion,
                LicenceName = licenceName,
                LicenceKey = licenceKey,
                LicenceCount = licenceCount,
                LicenceCRMCount = licenceCRMCount,
                LicenceFinancialStatements = licenceFinancialStatements,
                LicenceRebatesCount = licenceRebatesCount,
                LicenceViewerCount = licenceViewerCount,
                CoreOrganisationID = coreOrganisationID,
                Version = version,
                IsMT = isMT,
                IsLDAPConfigured = isLDAPConfigured,
                IsCRMConfigured = isCRMConfigured,
                IsRebatesConfigured = isRebatesConfigured,
                HasSyncScripts = hasSyncScripts,
                IsDeleted = isDeleted

            };
        }

        /// <summary>
        /// Get-only and set only by the constructors, but typed as the interface, so reading a
        /// named field needs a cast to AccountDetailsStructure, whose setters stay open.
        /// </summary>
        public ILogStructure LogStructure { get; }

        /// <summary>
        /// Every property is a string, so a count such as LicenceCount "5" is written to the JSON
        /// as a string, not a number.
        /// </summary>
        public class AccountDetailsStructure : ILogStructure
        {
            public string CrmID { get; set; }

            public string DebtorID { get; set; }

            public string AccountID { get; set; }

            public string UsedFullLicences { get; set; }

            public string UsedViewerLicences { get; set; }

            public string UsedCRMLicences { get; set; }

            public string UsedRebatesLicences { get; set; }

            public string SqlServerEdition { get; set; }

            public string SqlServerInstanceName { get; set; }

            public string SqlServerName { get; set; }

            public string SqlServerVersion { get; set; }

            public string LicenceName { get; set; }

            public string LicenceKey { get; set; }

            public string LicenceCount { get; set; }

            public string LicenceCRMCount { get; set; }

            public string LicenceFinancialStatements { get; set; }

            public string LicenceRebatesCount { get; set; }

            public string LicenceViewerCount { get; set; }

            public string CoreOrganisationID { get; set; }

            public string Version { get; set; }

            public string IsMT { get; set; }

            public string IsLDAPConfigured { get; set; }

            public string IsCRMConfigured { get; set; }

            public string IsRebatesConfigured { get; set; }

            public string HasSyncScripts { get; set; }

            public string IsDeleted { get; set; }
        }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }
    }
}
