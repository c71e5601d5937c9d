/*
 * Renders the @@DBTS global variable and inherits an empty child list.
 */
namespace Dorlavex.FluentSql.Function
{
    public class DBTSFunction : ConfigurationFunction
    {
        public override string SQL => "@@DBTS";
    }
}
