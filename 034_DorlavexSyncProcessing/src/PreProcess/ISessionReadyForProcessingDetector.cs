namespace Dorlavex.Sync.Processing.PreProcess
{
    /// <summary>
    /// Implementation of this interface detects whether a given UploadSession is ready for processing.
    /// </summary>
    public interface ISessionReadyForProcessingDetector<TProcessingTaskEntity>
    {
        /// <summary>
        /// True when processing of the session has been ended.
        /// </summary>
        bool HasProcessingBeenTerminatedForSession(TProcessingTaskEntity processingTask);
        /// <summary>
        /// True when the session can be processed now.
        /// </summary>
        bool IsSessionReadyForProcessing(TProcessingTaskEntity processingTask);
    }
}
