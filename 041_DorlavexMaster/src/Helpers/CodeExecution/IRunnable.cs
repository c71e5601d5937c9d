using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.CodeExecution
{
    /// <summary>
    /// Contract for a runnable item.  This is currently used for code to run for actions and view events.
    /// </summary>
    public interface IRunnable
    {
        /// <summary>
        /// The source text and the named parameters that are supplied when the code is run.
        /// </summary>
        string CodeText { get; }
        IDictionary<string, object> Parameters { get; }
    }
}
