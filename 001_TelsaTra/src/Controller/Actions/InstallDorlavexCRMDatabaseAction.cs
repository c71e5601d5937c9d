using InstallerLib;
using InstallerLib.Actions;
using Dorlavex.CRM;

namespace TelsaTra.Controller.Actions
{
	/// <summary>
	/// Creates or upgrades the CRM database with 040's script, which names the master database; a failure throws (see
	/// InstallDorlavexMasterDatabaseAction).
	/// </summary>
	internal class InstallDorlavexCRMDatabaseAction : InstallerAction
	{
		public SQLUtilities.SQLConnectionDetails ConnectionDetails;
		public string DatabaseName;
		public string MasterDatabaseName;

		public InstallDorlavexCRMDatabaseAction(SQLUtilities.SQLConnectionDetails connectionDetails, bool isNewDatabase, string databaseName, string masterDatabaseName)
		{
			SectionText = "Configuring SQL Server";
			ActionText = (isNewDatabase ? "Creating " : "Upgrading ") + AppDatabaseType.Crm.UserFacingName() + " database";
			ConnectionDetails = connectionDetails;
			DatabaseName = databaseName;
			MasterDatabaseName = masterDatabaseName;
		}

		public override ActionResult Run()
		{
			CRMContext.CreateOrUpdateCRMDatabase(SQLUtilities.GetSqlConnectionString(ConnectionDetails), DatabaseName, MasterDatabaseName);
			return new ActionResult(true);
		}
	}
}
