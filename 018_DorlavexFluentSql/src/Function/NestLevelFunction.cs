/*
 * Renders the @@NESTLEVEL global variable and inherits an empty child list.
 */
namespace Dorlavex.FluentSql.Function
{
    public class NestLevelFunction : ConfigurationFunction
    {
        public override string SQL => "@@NESTLEVEL";
    }
}
