namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueFormatting
{
    /// <summary>
    /// Adds the formatted values of a row's cells.
    /// </summary>
    public interface IValueFormatter
    {
        void Handle(ValueFormatterCommand command);
    }
}
