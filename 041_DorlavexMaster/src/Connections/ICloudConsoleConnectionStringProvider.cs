/*
 * Exposes one connection string through a read-only property.
 */
namespace Dorlavex.Master.Connections
{
    public interface ICloudConsoleConnectionStringProvider
    {
        string ConnectionString { get; }
    }
}
