using System;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    /// <summary>
    /// Wraps the exception a build step threw; the builder logs and reports the inner exception.
    /// </summary>
    public class StepException : Exception
    {
        public StepException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
