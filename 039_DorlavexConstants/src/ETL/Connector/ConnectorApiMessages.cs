/*
 * Holds one message code whose value is the same text as its constant name.
 */
namespace Dorlavex.Constants.ETL.Connector
{
    public static class ConnectorApiMessages
    {
        public const string CONNECTOR_IS_ALREADY_RUNNING = "CONNECTOR_IS_ALREADY_RUNNING";
    }
}
