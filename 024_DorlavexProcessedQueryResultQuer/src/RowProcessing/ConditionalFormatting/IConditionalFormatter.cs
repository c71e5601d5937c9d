using static Dorlavex.Models.TableResult;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ConditionalFormatting
{
    /// <summary>
    /// Applies the query's conditional formatting rules to a row's cell styles.
    /// </summary>
    public interface IConditionalFormatter
    {
        void Apply(Row row);
    }
}
