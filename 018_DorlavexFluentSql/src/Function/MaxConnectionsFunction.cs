/*
 * Renders the @@MAX_CONNECTIONS global variable and inherits an empty child list.
 */
namespace Dorlavex.FluentSql.Function
{
    public class MaxConnectionsFunction : ConfigurationFunction
    {
        public override string SQL => "@@MAX_CONNECTIONS";
    }
}
