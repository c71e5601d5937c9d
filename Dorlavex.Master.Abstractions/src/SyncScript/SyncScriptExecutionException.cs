using System;

namespace Dorlavex.Master.Abstractions.SyncScript
{
    /// <summary>
    /// A sync script failed while running; the inner exception holds the cause.
    /// </summary>
    public class SyncScriptExecutionException : Exception
    {
        public SyncScriptExecutionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
