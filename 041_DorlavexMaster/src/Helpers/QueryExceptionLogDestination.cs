/*
 * Writes exception log entries as rows of the LogError table through the master SQL connection,
 * tagging each row with the username given at construction. If the insert itself throws, the
 * failure is written to the event log together with the original entry, so neither is dropped
 * silently.
 */
using Dorlavex.Master.Entities;
using Dorlavex.Query.Logging;
using Shared.Logging.Destination;
using Shared.Logging.Destination.EventLog;
using Shared.Logging.Entry;
using Shared.Logging.Entry.EventLog;
using Shared.Sql.Connection;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;

namespace Dorlavex.Master.Helpers
{
    public class QueryExceptionLogDestination : ILogDestination<ExceptionEntry>
    {
        /// <summary>
        /// Parameterised insert; Save binds each value by name, so entry text is never spliced into
        /// the SQL.
        /// </summary>
        private const string INSERT_STATEMENT = "insert into [LogError] (Moment, Type, Username, Detail) values (@moment, @type, @username, @detail)";

        public QueryExceptionLogDestination(IWrappedDBConnection masterSqlConnection, string username)
        {
            MasterSqlConnection = masterSqlConnection;
            Username = username;
        }

        private IWrappedDBConnection MasterSqlConnection { get; }
        private string Username { get; }

        public void Save(ExceptionEntry logEntry)
        {
            try
            {
                MasterSqlConnection.ExecuteSqlCommand(INSERT_STATEMENT,
                    new SqlParameter("@moment", logEntry.LogDateTime),
                    new SqlParameter("@type", logEntry.LogType),
                    new SqlParameter("@username", (object)Username ?? DBNull.Value),
                    new SqlParameter("@detail", logEntry.Detail));
            }
            catch (Exception exc)
            {
                // The exception is caught and not rethrown, so a failing log write never reaches
                // the code being logged.
                EventLogDestination.Instance.Save(new Shared.Logger.EventLogEntry(exc, logEntry, EventLogEntryType.Error));
            }
        }

        public void SaveAll(ICollection<ExceptionEntry> logEntries)
        {
            throw new NotImplementedException();
        }
    }
}
