using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Shared.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The exception's message; with <paramref name="includeInnerExceptions"/> the messages of
        /// its inner exceptions follow, one a line, and with <paramref name="includeStackTrace"/>
        /// each is followed by its type and stack trace.
        /// </summary>
        public static string GetMessage(this Exception exception, bool includeInnerExceptions = false, bool includeStackTrace = false)
        {
            if (exception == null) return string.Empty;

            var builder = new StringBuilder();
            var current = exception;
            while (current != null)
            {
                if (builder.Length > 0) builder.AppendLine();
                builder.Append(current.Message);
                if (includeStackTrace)
                {
                    builder.AppendLine();
                    builder.Append(current.GetType().FullName);
                    if (!string.IsNullOrEmpty(current.StackTrace))
                    {
                        builder.AppendLine();
                        builder.Append(current.StackTrace);
                    }
                }

                if (!includeInnerExceptions) break;
                current = current.InnerException;
            }

            return builder.ToString();
        }

        /// <summary>
        /// The messages of the exception and its inner exceptions on one line, with line breaks,
        /// control characters and runs of spaces made single spaces, for places that take a single line of text.
        /// </summary>
        public static string GetSanitisedMessage(this Exception exception)
        {
            var message = string.Join(" ", exception.GetExceptionChain().Select(e => e.Message).Where(m => !string.IsNullOrWhiteSpace(m)));
            var singleLine = new string(message.Select(c => char.IsControl(c) ? ' ' : c).ToArray());
            return System.Text.RegularExpressions.Regex.Replace(singleLine, @"\s+", " ").Trim();
        }

        /// <summary>
        /// Writes the exception, with its inner exceptions and stack traces, at Error level to the
        /// NLog logger named after <paramref name="source"/>, after the detail when one is given.
        /// </summary>
        public static void Log(this Exception exception, string source = null, string detail = null)
        {
            var logger = NLog.LogManager.GetLogger(string.IsNullOrWhiteSpace(source) ? "Application" : source);
            logger.Error(exception, string.IsNullOrWhiteSpace(detail) ? exception.GetMessage(true) : detail);
        }

        /// <summary>
        /// Rethrows the first exception inside an AggregateException that is not itself an AggregateException.
        /// </summary>
        public static void ThrowFirstActualException(this AggregateException exception)
        {
            var actual = exception.Flatten().InnerExceptions.FirstOrDefault() ?? exception;
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(actual).Throw();
        }

        /// <summary>
        /// The exception followed by its inner exceptions, outermost first.
        /// </summary>
        public static IEnumerable<Exception> GetExceptionChain(this Exception exception)
        {
            for (var current = exception; current != null; current = current.InnerException)
                yield return current;
        }
    }
}
