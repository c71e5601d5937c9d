/*
 * Holds an exception and an optional query for logging. The timestamp is taken once from the
 * injected provider when the entry is built, not when it is written. Detail is rebuilt on every
 * read from the exception message, with the query's text appended only when a query was supplied.
 */
using Shared.DateTimeProvider;
using Shared.Logging.Entry;
using System;
using Dorlavex.QueryModels;
using Shared.Extensions;
namespace Dorlavex.Query.Logging
{
    /// <summary>
    /// Exception log entry.
    /// </summary>
    public class ExceptionEntry : ITextualLogEntry
    {
        private QueryXml Query { get; }
        public Exception Exception { get; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="queryXml"></param>
        /// <param name="dateTimeProvider"></param>
        public ExceptionEntry(
            Exception exception,
            QueryXml queryXml,
            IDateTimeProvider dateTimeProvider)
        {
            Exception = exception;
            Query = queryXml;
            LogDateTime = dateTimeProvider.GetDateTimeUtcNow();
        }

        /// <inheritdoc/>
        public DateTime LogDateTime { get; }

        /// <inheritdoc/>
        public string LogType => "Exception";

        /// <inheritdoc/>
        public string Detail
        {
            get
            {
                var detail = Exception.GetMessage(true, true);

                if (Query != null)
                {
                    // QueryXml is converted to text through string concatenation and placed on its
                    // own line after the message.
                    detail += Environment.NewLine + "Query: " + Query;
                }

                return detail;
            }
        }

    }
}
