/*
 * Renders CURRENT_TIMEZONE_ID() with empty parentheses and no child elements.
 */
namespace Dorlavex.FluentSql.Function
{
    public class CurrentTimezoneIDFunction : DateAndTimeFunction
    {
        public override string SQL => "CURRENT_TIMEZONE_ID()";
    }
}
