/*
 * Reads build log rows from the Log table of a cube database and turns each row into a
 * CubeLogLine, so that a failure never reaches the caller. GetBuildLogs builds a select with an
 * optional top clause, sorted by ascending ID, and maps each row. Any exception from the query or
 * the mapping goes to the error logger, and the rows collected so far are returned. BuildStartTime
 * calls GetBuildLogs(1) to read the Moment of the lowest-ID row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.Master.Models;
using Shared.Extensions;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Contexts.Database.Cube
{
    internal class FailSafeCubeProxy : IFailSafeCubeProxy
    {
        private const string LOG_TABLE_NAME = "Log";

        public FailSafeCubeProxy(string databaseName, IWrappedDBConnection cubeDBConnection, IApplicationErrorLogger errorLogger = null)
        {
            DatabaseName = databaseName;

            CubeDBConnection = cubeDBConnection;
            // A missing logger becomes a NullApplicationErrorLogger, so the catch block can call
            // Log without a null check.
            ErrorLogger = errorLogger ?? new NullApplicationErrorLogger();
        }

        /// <summary>
        /// With top 1 and ascending IDs this is the earliest log row. It yields null when the table
        /// is empty or the query failed, because GetBuildLogs then returns an empty list.
        /// </summary>
        public string BuildStartTime => GetBuildLogs(1).SingleOrDefault()?.Moment;

        public string DatabaseName { get; }
        private IWrappedDBConnection CubeDBConnection { get; }
        private IApplicationErrorLogger ErrorLogger { get; }
        /// <summary>
        /// The quoted form of the table name is used in both the SQL text and the error message.
        /// </summary>
        private string EscapedLogTableName => LOG_TABLE_NAME.QuoteIdentifier();

        public List<CubeLogLine> GetBuildLogs(int? top = null)
        {
            var logLines = new List<CubeLogLine>();

            try
            {
                // When top is null, no top clause is added and every row is returned. For example,
                // top = 1 gives "select top 1 ID, Moment, Title, Type, Detail from ... order by ID
                // asc".
                var dataTable =
                    CubeDBConnection.DataTable(@"select " +
                                               $"{(top.HasValue ? $"top {top}" : string.Empty)} ID, Moment, Title, Type, Detail " +
                                               $"from {EscapedLogTableName} " +
                                               "order by ID asc");

                foreach (DataRow logLineRow in dataTable.Rows)
                {
                    // These are direct casts, so a DBNull or a column of another type throws and
                    // is handled by the catch below.
                    var logDateTime = (DateTime)logLineRow["Moment"];
                    logLines.Add(new CubeLogLine
                    {
                        ID = (int)logLineRow["ID"],
                        Moment = logDateTime.ToIso8601DateTimeString(),
                        Title = (string)logLineRow["Title"],
                        Detail = (string)logLineRow["Detail"],
                        Type = (string)logLineRow["Type"]
                    });
                }
            }
            catch (Exception ex)
            {
                // Rows added before a failing row stay in logLines, so the caller can receive a
                // partial list as well as an empty one.
                ErrorLogger.Log(ex, $"Unable to query list of logs from {EscapedLogTableName} table in the cube.");
            }

            return logLines;
        }
    }
}
