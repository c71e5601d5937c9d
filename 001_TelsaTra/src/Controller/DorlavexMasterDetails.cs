namespace TelsaTra.Controller
{
    /// <summary>
    /// The licence and user counts of a master database: read from the existing one, and the values entered for the
    /// new one. The licence values stay as the text entered; the user counts are the users the database holds now.
    /// </summary>
    public class DorlavexMasterDetails : DorlavexAppDbDetails
    {
        public DorlavexMasterDetails()
        {
            Type = AppDatabaseType.Master;
        }

        public string LicenceCompanyName { get; set; }
        public string LicenceUserCount { get; set; }
        public string LicenceViewerCount { get; set; }
        public string LicenceCRMCount { get; set; }
        public string LicenceRebatesCount { get; set; }
        public string LicenceKey { get; set; }
        public bool FinancialStatements { get; set; }

        public int FullUserCount { get; set; }
        public int ViewerUserCount { get; set; }
        public int CRMUserCount { get; set; }
        public int RebatesUserCount { get; set; }

        /// <summary>True when the master still has databases set up for Vacuum, which this version no longer supports.</summary>
        public bool HasVacuumDatabasesConfigured { get; set; }
    }
}
