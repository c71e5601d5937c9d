namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.RowsProvider
{
    using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.RowRepresentation;

    /// <summary>
    /// Supplies the processed rows of a result.
    /// </summary>
    interface IProcessedRowsProvider
    {
        ProcessedRows ProcessedRows { get; }
    }
}
