namespace Dorlavex.Sync.Processing
{
    /// <summary>
    /// Responsible for determining which item column mappings are yet to be processed
    /// </summary>
    public interface IColumnMappingEvaluator
    {
        /// <summary>
        /// Determines whether the specified item has any unprocessed column mappings.
        /// </summary>
        /// <remarks>
        /// This is done by checking which column mappings are of the new mapped type instead of the inefficient way of using the old way of mapping.
        /// </remarks>
        bool ItemHasUnprocessedColumnMappings(int itemID);
    }
}
