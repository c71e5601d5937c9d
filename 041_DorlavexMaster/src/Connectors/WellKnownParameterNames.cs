/*
 * Parameter names the code looks up by name; each string literal converts implicitly to
 * ConnectorParameterName.
 */
namespace Dorlavex.Master.Connectors
{
	public static class WellKnownParameterNames
	{
		public static ConnectorParameterName CONFIGURATION => @"jsonSyncConfiguration";


		public static ConnectorParameterName RUN_WITH_DEBUG = @"runWithDebug";
		public static ConnectorParameterName CONNECTOR_NAME = @"connectorName";

	}


}
