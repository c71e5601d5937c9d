/*
 * Renders the @@LANGID global variable and inherits an empty child list.
 */
namespace Dorlavex.FluentSql.Function
{
    public class LangIdFunction : ConfigurationFunction
    {
        public override string SQL => "@@LANGID";
    }
}
