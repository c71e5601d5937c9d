using System.Data.SqlClient;
using InstallerLib;
using InstallerLib.Actions;
using Dorlavex.Master;

namespace TelsaTra.Controller.Actions
{
	/// <summary>
	/// Installs the query engine into the master database, on a connection to that database as 014's upgrade handler
	/// makes it; a failure throws (see InstallDorlavexMasterDatabaseAction).
	/// </summary>
	internal class InstallQueryEngineAction : InstallerAction
	{
		public SQLUtilities.SQLConnectionDetails ConnectionDetails;
		public string MasterDatabaseName;

		public InstallQueryEngineAction(SQLUtilities.SQLConnectionDetails connectionDetails, string masterDatabaseName)
		{
			SectionText = "Configuring SQL Server";
			ActionText = "Installing query engine";
			ConnectionDetails = connectionDetails;
			MasterDatabaseName = masterDatabaseName;
		}

		public override ActionResult Run()
		{
			var builder = new SqlConnectionStringBuilder(SQLUtilities.GetSqlConnectionString(ConnectionDetails, false)) { InitialCatalog = MasterDatabaseName };
			MasterContext.InstallQueryEngine(builder.ConnectionString);
			return new ActionResult(true);
		}
	}
}
