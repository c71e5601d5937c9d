/*
 * Exception subclass with no members of its own; both constructors pass their arguments to
 * Exception.
 */
using System;

namespace Dorlavex.Master.Contexts.SourceLog.Storage
{
    public class LogStorageException : Exception
    {
        public LogStorageException(string message) : base(message) { }
        /// <summary>
        /// The causing exception becomes InnerException, so its details and stack trace stay
        /// reachable.
        /// </summary>
        public LogStorageException(string message, Exception innerException) : base(message, innerException) { }
    }
}
