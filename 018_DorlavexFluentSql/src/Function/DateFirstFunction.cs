/*
 * Renders the @@DATEFIRST global variable and inherits an empty child list.
 */
namespace Dorlavex.FluentSql.Function
{
    public class DateFirstFunction : ConfigurationFunction
    {
        public override string SQL => "@@DATEFIRST";
    }
}
