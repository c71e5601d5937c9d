using System.Collections.Generic;
using System.Data.SqlClient;
using InstallerLib;
using InstallerLib.Actions;
using Dorlavex.Master.Licencing;
using Shared.Exceptions;

namespace TelsaTra.Controller.Actions
{
	/// <summary>
	/// Writes the licence entered on the licence page into the master database, as 041's
	/// LicenceSettingContext.SetLicenceKey writes it: the same global Setting rows, and nothing unless
	/// LicenceHelper accepts the key for the whole new set. Configuration reads no result, so a refused key or a
	/// failed write throws and ends the step.
	/// </summary>
	internal class ApplyDorlavexMasterLicenceAction : InstallerAction
	{
		// A global row has neither a user nor a database (041 BaseSettingContext.SetGlobalValue).
		private const string SetGlobalValueSql = @"UPDATE [dbo].[Setting] SET [Value] = @value, [IsEncrypted] = 0, [ModifiedOn] = GETUTCDATE()
    WHERE [UserID] IS NULL AND [DatabaseID] IS NULL AND LOWER([Name]) = LOWER(@name);
IF @@ROWCOUNT = 0
    INSERT INTO [dbo].[Setting] ([Name], [Value], [IsEncrypted], [ModifiedOn]) VALUES (@name, @value, 0, GETUTCDATE());";

		public SQLUtilities.SQLConnectionDetails ConnectionDetails;
		public DorlavexMasterDetails ExistingDetails;
		public string MasterDatabaseName;
		public DorlavexMasterDetails NewDetails;

		public ApplyDorlavexMasterLicenceAction(string masterDatabaseName, DorlavexMasterDetails existingDetails, DorlavexMasterDetails newDetails, SQLUtilities.SQLConnectionDetails connectionDetails)
		{
			SectionText = "Applying Licence";
			ActionText = "Applying licence to " + AppDatabaseType.Master.UserFacingName();
			MasterDatabaseName = masterDatabaseName;
			ExistingDetails = existingDetails;
			NewDetails = newDetails;
			ConnectionDetails = connectionDetails;
		}

		public override ActionResult Run()
		{
			var fullCount = ParseCount(NewDetails.LicenceUserCount) ?? 0;
			var viewerCount = ParseCount(NewDetails.LicenceViewerCount);
			var crmCount = ParseCount(NewDetails.LicenceCRMCount);
			var rebatesCount = ParseCount(NewDetails.LicenceRebatesCount);

			// The licence page offers no budgeting and forecasting module and checks the key without it.
			if (!new LicenceHelper().IsLicenceKeyValid(NewDetails.LicenceKey, NewDetails.LicenceCompanyName, fullCount, viewerCount, crmCount, rebatesCount, NewDetails.FinancialStatements, false))
				throw new NotValidException(message: "The licence key is not valid for the licence details entered.");

			var settings = new Dictionary<string, string>
			{
				{ "LicenceKey", NewDetails.LicenceKey },
				{ "LicenceName", NewDetails.LicenceCompanyName },
				{ "LicenceCount", fullCount.ToString() },
				{ "LicenceViewerCount", viewerCount?.ToString() },
				{ "LicenceCRMCount", crmCount?.ToString() },
				{ "LicenceRebatesCount", rebatesCount?.ToString() },
				{ "LicenceFinancialStatements", NewDetails.FinancialStatements.ToString() },
				{ "LicenceBudgetingAndForecasting", false.ToString() }
			};

			using (var connection = SQLUtilities.GetSQLConnection(ConnectionDetails, MasterDatabaseName))
			{
				using (var transaction = connection.BeginTransaction())
				{
					foreach (var setting in settings)
					{
						using (var command = new SqlCommand(SetGlobalValueSql, connection, transaction))
						{
							command.Parameters.AddWithValue("@name", setting.Key);
							command.Parameters.AddWithValue("@value", (object)setting.Value ?? System.DBNull.Value);
							command.ExecuteNonQuery();
						}
					}
					transaction.Commit();
				}
			}

			return new ActionResult(true);
		}

		// A blank count leaves the module unlicensed (null), as the count getters of LicenceSettingContext read it.
		private static int? ParseCount(string count)
		{
			return string.IsNullOrWhiteSpace(count) ? (int?)null : int.Parse(count);
		}
	}
}
