/*
 * Renders CURRENT_TIMESTAMP, written without parentheses, with no child elements.
 */
namespace Dorlavex.FluentSql.Function
{
    public class CurrentTimestampFunction : DateAndTimeFunction
    {
        public override string SQL => "CURRENT_TIMESTAMP";
    }
}
