namespace Dorlavex.Sync.CrossRuntime.WebApi
{
    /// <summary>
    /// How a source's sync session was started, which decides how its items are processed.
    /// </summary>
    public enum SourceSessionStartMode
    {
        /// <summary>
        /// The sync client starts the session and the server processes it when the client ends it.
        /// </summary>
        ClassicProcessing,
        /// <summary>
        /// Started through the Web API; processing waits for a call to process the source.
        /// </summary>
        DeferredProcessingWebApi,
        /// <summary>
        /// Started by a custom action script.
        /// </summary>
        CustomActions,
        /// <summary>
        /// Processing starts by itself once the data is in.
        /// </summary>
        AutoProcess,
        /// <summary>
        /// Started for an ad hoc processing request.
        /// </summary>
        ProcessingInstructedViaAdhocProcessingApi,
    }
}
