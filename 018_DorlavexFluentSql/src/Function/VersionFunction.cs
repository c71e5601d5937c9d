/*
 * Renders the @@VERSION global variable and inherits an empty child list.
 */
namespace Dorlavex.FluentSql.Function
{
    public class VersionFunction : ConfigurationFunction
    {
        public override string SQL => "@@VERSION";
    }
}
