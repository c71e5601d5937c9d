/*
 * Renders the @@MAX_PRECISION global variable and inherits an empty child list.
 */
namespace Dorlavex.FluentSql.Function
{
    public class MaxPrecisionFunction : ConfigurationFunction
    {
        public override string SQL => "@@MAX_PRECISION";
    }
}
