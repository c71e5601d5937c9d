/*
 * Formatter that leaves every row unchanged, returned when conditional formatting does not apply.
 */
using static Dorlavex.Models.TableResult;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ConditionalFormatting
{
    internal class NoOpConditionalFormatter : IConditionalFormatter
    {
        public void Apply(Row row)
        {
        }
    }
}
