/*
 * Holds the SQL Server machine, instance, version and edition values; any of them may be null.
 */
namespace Dorlavex.Master.Infrastructure;

public struct SqlServerNameAndVersion
{
    public string? Edition { get; set; }
    public string? InstanceName { get; set; }
    public string? ServerName { get; set; }
    public string? Version { get; set; }
}
