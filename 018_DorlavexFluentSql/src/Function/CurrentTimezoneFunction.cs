/*
 * Renders CURRENT_TIMEZONE() with empty parentheses and no child elements.
 */
namespace Dorlavex.FluentSql.Function
{
    public class CurrentTimezoneFunction : DateAndTimeFunction
    {
        public override string SQL => "CURRENT_TIMEZONE()";
    }
}
