using System;
using System.Collections.Generic;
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
        /// The exception followed by its inner exceptions, outermost first.
        /// </summary>
        public static IEnumerable<Exception> GetExceptionChain(this Exception exception)
        {
            for (var current = exception; current != null; current = current.InnerException)
                yield return current;
        }
    }
}
