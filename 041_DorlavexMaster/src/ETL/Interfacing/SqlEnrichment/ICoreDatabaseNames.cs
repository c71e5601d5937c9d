/*
 * Supplies the master, sync, CRM and rebates database names as strings.
 */
namespace Dorlavex.Master.ETL.Interfacing.SqlEnrichment;

public interface ICoreDatabaseNames
{
    string MasterDatabaseName { get; }
    string SyncDatabaseName { get; }
    string CrmDatabaseName { get; }
    string RebatesDatabaseName { get; }
}
