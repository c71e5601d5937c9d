/*
 * Configurations that can give a copy without secrets and serialise themselves to JSON.
 */
namespace Dorlavex.ETL.Connectors.Configuration
{
    public interface IConnectorConfiguration
    {
        IConnectorConfiguration WithoutSecrets();

        string SerialiseAsJSON();
    }
}
