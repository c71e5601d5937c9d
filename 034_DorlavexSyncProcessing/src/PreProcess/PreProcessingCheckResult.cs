namespace Dorlavex.Sync.Processing.PreProcess
{
    /// <summary>
    /// The result of the pre-processing checks.
    /// </summary>
    public class PreProcessingCheckResult
    {
        /// <summary>
        /// The message is optional and is null for results that need no explanation.
        /// </summary>
        public PreProcessingCheckResult(PreProcessingCheckResultCode resultCode, string message = null)
        {
            ResultCode = resultCode;
            Message = message;
        }

        /// <summary>
        /// The code associated with the overall result of the pre-processing checks.
        /// </summary>
        public PreProcessingCheckResultCode ResultCode { get; }

        /// <summary>
        /// The message associated with the overall result of the pre-processing checks.
        /// </summary>
        /// <remarks>
        /// This is typically an error message so it can be recorded for reporting purposes.
        /// </remarks>
        public string Message { get; }
    }
}
