namespace Dorlavex.Sync.Processing.Coordination
{
    /// <summary>
    /// Evaluator that determines and executes whether a session should be failed or not. <br />
    /// Session fail checks:
    /// 1. Whether all the data has been sent, if not then make the session fail.
    /// 2. Whether sync maximum attempts of the process has been reached or not.
    /// </summary>
    internal interface ISourceSessionFailureEvaluator
    {
        /// <summary>
        /// Returns true only when the session was marked failed.
        /// </summary>
        bool TryFailSourceSession(long uploadSessionID);
    }
}
