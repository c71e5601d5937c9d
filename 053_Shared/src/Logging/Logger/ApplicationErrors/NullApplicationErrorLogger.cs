/*
 * Discards every application error. Each logging method ignores its arguments, and the ones that
 * return an ID give null, which the interface treats as an entry that could not be stored.
 */
using System;

namespace Shared.Logging.Logger.ApplicationErrors
{
    /// <summary>
    /// An <see cref="IApplicationErrorLogger"/> that stores nothing.
    /// </summary>
    public class NullApplicationErrorLogger : IApplicationErrorLogger
    {
        /// <summary>
        /// Callers must cope with a null ID here, since no entry is ever stored.
        /// </summary>
        public int? LogException(Exception exception, string type = "EXCEPTION", string url = null, string browser = null) => null;
        public int? LogError(string detail, string type = "ERROR", string url = null, string browser = null) => null;
        public int? Log(Exception exception, string additionalDetail, string url = null, string browser = null) => null;
        public int? Log(string detail, string type = "ERROR", string url = null, string browser = null) => null;
        public void Log(Exception exception, string additionalDetail) { }
    }
}
