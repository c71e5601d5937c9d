using System;

namespace Shared.Logging.Logger
{
    /// <summary>
    /// A simple leveled text logger. Messages with arguments use <see cref="string.Format(string, object[])"/> placeholders.
    /// </summary>
    public interface ILogger : IDisposable
    {
        void Debug(string message);
        void Debug(string message, params object[] args);
        void Info(string message);
        void Info(string message, params object[] args);
        void Warn(string message);
        void Warn(string message, params object[] args);
        void Error(string message);
        void Error(string message, params object[] args);
    }
}
