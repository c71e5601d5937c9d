/*
 * Renders the @@LANGUAGE global variable and inherits an empty child list.
 */
namespace Dorlavex.FluentSql.Function
{
    public class LanguageFunction : ConfigurationFunction
    {
        public override string SQL => "@@LANGUAGE";
    }
}
