/*
 * Renders the @@OPTIONS global variable and inherits an empty child list.
 */
namespace Dorlavex.FluentSql.Function
{
    public class OptionsFunction : ConfigurationFunction
    {
        public override string SQL => "@@OPTIONS";
    }
}
