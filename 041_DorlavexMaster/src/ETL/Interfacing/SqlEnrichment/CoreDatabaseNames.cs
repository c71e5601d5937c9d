/*
 * Copies the organisation's master, sync, CRM and rebates database names once, at construction,
 * into read-only properties, so later reassignment on the organisation object does not show here.
 */
namespace Dorlavex.Master.ETL.Interfacing.SqlEnrichment
{
	using Dorlavex.Identity;

	public class CoreDatabaseNames : ICoreDatabaseNames
	{
		public CoreDatabaseNames(IOrganisation organisation)
		{
			MasterDatabaseName = organisation.MasterDatabase;
			SyncDatabaseName = organisation.SyncDatabase;
			CrmDatabaseName = organisation.CRMDatabase;
			RebatesDatabaseName = organisation.RebatesDatabase;
		}

		public string MasterDatabaseName { get; }

		public string SyncDatabaseName { get; }

		public string CrmDatabaseName { get; }

		public string RebatesDatabaseName { get; }
	}
}
