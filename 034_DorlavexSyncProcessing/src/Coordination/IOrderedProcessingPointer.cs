namespace Dorlavex.Sync.Processing.Coordination
{
    /// <summary>
    /// Helper to move ordered processing pointer with relevant source and subdomain as a context.
    /// e.g. Move order_processing_pointer to its next available UploadSession.
    /// </summary>
    public interface IOrderedProcessingPointer
    {
        /// <summary>
        /// Returns false when the pointer could not be moved for this source.
        /// </summary>
        bool TryMoveNext(int sourceID);
    }
}
