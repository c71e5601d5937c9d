/*
 * Renders the @@SERVICENAME global variable and inherits an empty child list.
 */
namespace Dorlavex.FluentSql.Function
{
    public class ServiceNameFunction : ConfigurationFunction
    {
        public override string SQL => "@@SERVICENAME";
    }
}
