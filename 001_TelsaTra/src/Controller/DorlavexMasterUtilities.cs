using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using InstallerLib;

namespace TelsaTra.Controller
{
    /// <summary>Reads an existing master database for the application databases and licence pages.</summary>
    public static class DorlavexMasterUtilities
    {
        // The users who take a licence seat: not the dorlavex superuser, partners or templates (041
        // EFUser.IsLicenceAllocatedUserLinq; a null licence is not "Partner").
        private const string UserCountsSql = @"SELECT
    ISNULL(SUM(CASE WHEN [DorlavexLicence] = N'Full' THEN 1 ELSE 0 END), 0),
    ISNULL(SUM(CASE WHEN [DorlavexLicence] = N'Viewer' THEN 1 ELSE 0 END), 0),
    ISNULL(SUM(CASE WHEN [CRMLicence] = 1 THEN 1 ELSE 0 END), 0),
    ISNULL(SUM(CASE WHEN [RebatesLicence] = 1 THEN 1 ELSE 0 END), 0)
FROM [dbo].[Users]
WHERE LOWER(LTRIM(RTRIM([Username]))) <> @superUser AND ([DorlavexLicence] <> @partner OR [DorlavexLicence] IS NULL) AND [IsTemplate] = 0";

        // A database with no design version is not designed (041 DatabaseRepository's IsDesigned): a Vacuum database.
        private const string VacuumSql = @"SELECT CASE WHEN EXISTS (SELECT * FROM [dbo].[Databases] AS d
    WHERE NOT EXISTS (SELECT * FROM [dbo].[Version] AS v WHERE v.[DatabaseID] = d.[ID])) THEN 1 ELSE 0 END";

        /// <summary>
        /// The licence as stored in the global settings (the text as stored, as 041 LicenceSettingContext reads it) and
        /// the seats its users take now. A database without the master's tables comes back not valid, with nothing else
        /// read.
        /// </summary>
        public static DorlavexMasterDetails LoadDorlavexMasterDetails(SQLUtilities.SQLConnectionDetails connectionDetails, string databaseName)
        {
            var details = new DorlavexMasterDetails();

            using (var connection = SQLUtilities.GetSQLConnection(connectionDetails, databaseName))
            {
                details.IsExistingDbValid = SQLUtilities.HasTables(connection, "dbo.Setting", "dbo.Users", "dbo.Databases", "dbo.Version");
                if (!details.IsExistingDbValid)
                    return details;

                var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                using (var command = new SqlCommand("SELECT [Name], [Value] FROM [dbo].[Setting] WHERE [UserID] IS NULL AND [DatabaseID] IS NULL AND [Name] LIKE @prefix", connection))
                {
                    command.Parameters.AddWithValue("@prefix", "Licence%");
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                            settings[reader.GetString(0)] = reader.IsDBNull(1) ? null : reader.GetString(1);
                    }
                }

                details.LicenceCompanyName = Find(settings, "LicenceName");
                details.LicenceUserCount = Find(settings, "LicenceCount");
                details.LicenceViewerCount = Find(settings, "LicenceViewerCount");
                details.LicenceCRMCount = Find(settings, "LicenceCRMCount");
                details.LicenceRebatesCount = Find(settings, "LicenceRebatesCount");
                details.LicenceKey = Find(settings, "LicenceKey");
                details.FinancialStatements = bool.TryParse(Find(settings, "LicenceFinancialStatements"), out var financialStatements) && financialStatements;

                using (var command = new SqlCommand(UserCountsSql, connection))
                {
                    command.Parameters.AddWithValue("@superUser", "dorlavex");
                    command.Parameters.AddWithValue("@partner", "Partner");
                    using (var reader = command.ExecuteReader())
                    {
                        reader.Read();
                        details.FullUserCount = reader.GetInt32(0);
                        details.ViewerUserCount = reader.GetInt32(1);
                        details.CRMUserCount = reader.GetInt32(2);
                        details.RebatesUserCount = reader.GetInt32(3);
                    }
                }

                using (var command = new SqlCommand(VacuumSql, connection))
                    details.HasVacuumDatabasesConfigured = (int)command.ExecuteScalar() == 1;
            }

            return details;
        }

        private static string Find(Dictionary<string, string> settings, string name)
        {
            return settings.TryGetValue(name, out var value) ? value : null;
        }
    }
}
