/*
 * Renders the @@TEXTSIZE global variable and inherits an empty child list.
 */
namespace Dorlavex.FluentSql.Function
{
    public class TextSizeFunction : ConfigurationFunction
    {
        public override string SQL => "@@TEXTSIZE";
    }
}
