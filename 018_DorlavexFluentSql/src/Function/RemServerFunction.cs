/*
 * Renders the @@REMSERVER global variable and inherits an empty child list.
 */
namespace Dorlavex.FluentSql.Function
{
    public class RemServerFunction : ConfigurationFunction
    {
        public override string SQL => "@@REMSERVER";
    }
}
