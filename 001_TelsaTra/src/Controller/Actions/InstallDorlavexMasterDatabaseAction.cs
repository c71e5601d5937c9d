using InstallerLib;
using InstallerLib.Actions;
using Dorlavex.Master;

namespace TelsaTra.Controller.Actions
{
	/// <summary>
	/// Creates or upgrades the master database with the script 041 holds. Configuration runs it directly and reads no
	/// result, so a failure is left to throw: the step ends as the other failures of a step do.
	/// </summary>
	internal class InstallDorlavexMasterDatabaseAction : InstallerAction
	{
		public SQLUtilities.SQLConnectionDetails ConnectionDetails;
		public string DatabaseName;
		public string DorlavexUserPassword;

		public InstallDorlavexMasterDatabaseAction(SQLUtilities.SQLConnectionDetails connectionDetails, bool isNewDatabase, string databaseName, string dorlavexUserPassword)
		{
			SectionText = "Configuring SQL Server";
			ActionText = (isNewDatabase ? "Creating " : "Upgrading ") + AppDatabaseType.Master.UserFacingName() + " database";
			ConnectionDetails = connectionDetails;
			DatabaseName = databaseName;
			DorlavexUserPassword = dorlavexUserPassword;
		}

		public override ActionResult Run()
		{
			MasterContext.CreateOrUpdateMasterDatabase(SQLUtilities.GetSqlConnectionString(ConnectionDetails), DatabaseName, DorlavexUserPassword);
			return new ActionResult(true);
		}
	}
}
