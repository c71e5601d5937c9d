/*
 * Discards every message at every level and has nothing to flush, so Dispose does nothing. It can
 * stand in wherever an ILogger is required but no output is wanted.
 */
namespace Shared.Logging.Logger
{
    /// <summary>
    /// An <see cref="ILogger"/> that writes nothing.
    /// </summary>
    public class NullLogger : ILogger
    {
        public void Debug(string message) { }
        public void Debug(string message, params object[] args) { }
        public void Info(string message) { }
        public void Info(string message, params object[] args) { }
        public void Warn(string message) { }
        public void Warn(string message, params object[] args) { }
        public void Error(string message) { }
        public void Error(string message, params object[] args) { }
        public void Dispose() { }
    }
}
