namespace Dorlavex.Sync.Processing.Coordination.Sources
{
    /// <summary>
    /// Determines whether given source has any in-flight item processing or source processing tasks.
    /// </summary>
    internal interface IInflightProcessingForSourceInspector
    {
        /// <summary>
        /// True while any item or source processing for the source is still running.
        /// </summary>
        bool HasMoreInFlightProcessing(int sourceID);
    }
}
