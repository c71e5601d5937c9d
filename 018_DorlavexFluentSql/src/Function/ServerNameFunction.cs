/*
 * Renders the @@SERVERNAME global variable and inherits an empty child list.
 */
namespace Dorlavex.FluentSql.Function
{
    public class ServerNameFunction : ConfigurationFunction
    {
        public override string SQL => "@@SERVERNAME";
    }
}
