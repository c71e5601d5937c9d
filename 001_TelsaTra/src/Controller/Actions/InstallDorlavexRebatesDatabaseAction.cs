/*
 * Wraps the rebates database's create-or-upgrade as an installer step: the constructor keeps the
 * connection and both database names and sets the progress text, and Run passes them to
 * RebatesContext.
 */
using InstallerLib;
using InstallerLib.Actions;
using Dorlavex.Rebates;

namespace TelsaTra.Controller.Actions
{
	/// <summary>
	/// Creates or upgrades the rebates database with 042's script, which names the master database; a failure throws
	/// (see InstallDorlavexMasterDatabaseAction).
	/// </summary>
	internal class InstallDorlavexRebatesDatabaseAction : InstallerAction
	{
		public SQLUtilities.SQLConnectionDetails ConnectionDetails;
		public string DatabaseName;
		public string MasterDatabaseName;

		public InstallDorlavexRebatesDatabaseAction(SQLUtilities.SQLConnectionDetails connectionDetails, bool isNewDatabase, string databaseName, string masterDatabaseName)
		{
			SectionText = "Configuring SQL Server";
			// isNewDatabase only picks the wording here; no flag is kept, so Run does the same
			// call either way.
			ActionText = (isNewDatabase ? "Creating " : "Upgrading ") + AppDatabaseType.Rebates.UserFacingName() + " database";
			ConnectionDetails = connectionDetails;
			DatabaseName = databaseName;
			MasterDatabaseName = masterDatabaseName;
		}

		public override ActionResult Run()
		{
			// The connection string opens on the server's master database, so this works before
			// the rebates database exists.
			RebatesContext.CreateOrUpdateRebatesDatabase(SQLUtilities.GetSqlConnectionString(ConnectionDetails), DatabaseName, MasterDatabaseName);
			return new ActionResult(true);
		}
	}
}
