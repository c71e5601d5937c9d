namespace Dorlavex.Master.Infrastructure;

/// <summary>
/// The master SQL Server's name, instance, version and edition as SqlServerProperties reads them
/// (SERVERPROPERTY); all empty when they could not be read.
/// </summary>
public struct SqlServerNameAndVersion
{
    public string ServerName { get; set; }

    /// <summary>
    /// Null for the default instance.
    /// </summary>
    public string InstanceName { get; set; }

    public string Version { get; set; }

    public string Edition { get; set; }
}
