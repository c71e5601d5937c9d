/*
 * An installer step that passes a connection string aimed at the server's master database, with
 * the sync database's name, to MasterContext.CreateOrUpdateSyncDatabase, and reports success once
 * that call returns.
 */
using InstallerLib;
using InstallerLib.Actions;
using Dorlavex.Master;

namespace TelsaTra.Controller.Actions
{
	/// <summary>
	/// Creates or upgrades the sync database with 041's script; a failure throws (see
	/// InstallDorlavexMasterDatabaseAction).
	/// </summary>
	internal class InstallDorlavexSyncDatabaseAction : InstallerAction
	{
		public SQLUtilities.SQLConnectionDetails ConnectionDetails;
		public string DatabaseName;

		public InstallDorlavexSyncDatabaseAction(SQLUtilities.SQLConnectionDetails connectionDetails, bool isNewDatabase, string databaseName)
		{
			SectionText = "Configuring SQL Server";
			// isNewDatabase changes only this progress text; Run makes the same call either way.
			ActionText = (isNewDatabase ? "Creating " : "Upgrading ") + AppDatabaseType.Sync.UserFacingName() + " database";
			ConnectionDetails = connectionDetails;
			DatabaseName = databaseName;
		}

		public override ActionResult Run()
		{
			MasterContext.CreateOrUpdateSyncDatabase(SQLUtilities.GetSqlConnectionString(ConnectionDetails), DatabaseName);
			return new ActionResult(true);
		}
	}
}
