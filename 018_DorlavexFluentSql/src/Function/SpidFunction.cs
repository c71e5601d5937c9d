/*
 * Renders the @@SPID global variable and inherits an empty child list.
 */
namespace Dorlavex.FluentSql.Function
{
    public class SpidFunction : ConfigurationFunction
    {
        public override string SQL => "@@SPID";
    }
}
