/*
 * Runs a query through a stored-procedure engine in three steps on a single SqlConnection. First
 * it inserts a row for the request into the Query table, then it executes psp_QueryExecute for
 * that row's ID, and finally it reads back the row's status and generated SQL. Execute reads the
 * full result, while ExecuteForMainSQLAndFormattingOnly reads only the main SQL and formatting.
 * The connection comes from the caller and is never opened or closed here, so it must already be
 * open. Every command uses the timeout given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using NLog;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.QueryProcessing.QueryEngineExecution
{
    internal class QueryEngineExecutor
    {
        internal QueryEngineExecutor(SqlConnection dBConnection, TimeSpan timeout)
        {
            DBConnection = dBConnection;
            Timeout = timeout;
        }

        private SqlConnection DBConnection { get; }

        private TimeSpan Timeout { get; }

        internal QueryEngineExecutionResult Execute(QueryEngineExecutionRequest request)
        {
            // Only Execute starts a tracing activity. StartActivity returns null when nothing is
            // listening, and the using statement accepts that.
            using var activity = Shared.Logging.Instrumentation.Tracing.ActivitySource.StartActivity(ActivityKind.Server);
            
            PrepareForExecution(request);

            ExecuteQueryEngine(request);

            return ReadResults(request);
        }

        internal QueryEngineExecutionMainSqlAndFormattingResult ExecuteForMainSQLAndFormattingOnly(QueryEngineExecutionRequest request)
        {
            PrepareForExecution(request);

            ExecuteQueryEngine(request);

            return ReadMainSQLAndFormattingOnly(request);
        }

        private void PrepareForExecution(QueryEngineExecutionRequest request)
        {
            // @ID is sent as the string form of RequestID, while the engine call and the reads
            // pass RequestID itself.
            var sqlParameters = new List<SqlParameter>
            {
                new SqlParameter("@ID", request.RequestID.ToString()),
                new SqlParameter("@SessionID", DBNull.Value),
                new SqlParameter("@DatabaseID", request.DatabaseID),
                new SqlParameter("@Username", request.Username),
                new SqlParameter("@Method", request.Method),
                new SqlParameter("@RequestXML", request.Query.ToString()),
                new SqlParameter("@UserDate", request.UserDate),
                new SqlParameter("@RowLimit", request.RowLimit)
            };
            // Level is nullable. A missing value must be sent as DBNull.Value, because a
            // SqlParameter whose Value is null is treated as not supplied.
            if (request.Level.HasValue)
            {
                sqlParameters.Add(new SqlParameter("@Level", request.Level));
            }
            else
            {
                sqlParameters.Add(new SqlParameter("@Level", DBNull.Value));
            }

            // Result is seeded as 1. If the engine never clears the row, EnsureQESuccessful throws
            // "QE: Error 1 result returned." when ResultText is blank.
            ExecuteCommand("insert into Query (ID, SessionID, DatabaseID, Username, Method, RequestXML, Result, [RowCount], SQLTime, QETime, UserDate, RowLimit, Level) values (@ID, @SessionID, @DatabaseID, @Username, @Method, @RequestXML, 1, 0, 0, 0, @UserDate, @RowLimit, @Level)", sqlParameters.ToArray());
        }

        private void ExecuteQueryEngine(QueryEngineExecutionRequest request)
        {
            // The stopwatch times only the engine call, not the insert or the read.
            var stopwatch = Stopwatch.StartNew();
            ExecuteCommand("exec psp_QueryExecute @QueryID, 0",
                new SqlParameter("@QueryID", request.RequestID));
            stopwatch.Stop();

            // The comparison is strict, so a run of exactly 10.0 seconds is not logged.
            if (stopwatch.Elapsed.TotalSeconds > 10)
            {
                Logger.Warn("An instance of the SQL QueryEngine execution took more than 10 seconds with {elapsedTime}. Query: {query}", stopwatch.Elapsed, request.Query.ToJsonString());
            }
        }

        private void ExecuteCommand(string sql, params SqlParameter[] parameters)
        {
            using var command = ConstructCommand(sql, parameters);
            command.ExecuteNonQuery();
        }

        private QueryEngineExecutionResult ReadResults(QueryEngineExecutionRequest request)
        {
            // When this method returns normally the result is always set, because
            // EnsureQESuccessful throws rather than letting the callback finish without a row.
            var result = default(QueryEngineExecutionResult);

            ExecuteCommandAsReader("select Result, ResultText, CustomXML, MainSQL, TotalSQL, ParetoSQL, CleanSQL, Formatting, [RowCount], Level from Query where ID = @ID", sqlReader =>
            {
                // Only the first row is read, and the lookup is by ID.
                EnsureQESuccessful(sqlReader);
                // A NULL text column becomes "" through DBNull.ToString(). RowCount, however, must
                // hold a non-null int, or the cast throws.
                result = new QueryEngineExecutionResult
                {
                    ResultText = sqlReader["ResultText"].ToString(),
                    CustomXML = QueryXml.FromXml(sqlReader["CustomXML"].ToString()),
                    MainSQL = sqlReader["MainSQL"].ToString(),
                    TotalSQL = sqlReader["TotalSQL"].ToString(),
                    ParetoSQL = sqlReader["ParetoSQL"].ToString(),
                    CleanSQL = sqlReader["CleanSQL"].ToString(),
                    Formatting = ExtractFormattingList(sqlReader),
                    RowCount = (int) sqlReader["RowCount"]
                };
            }, new SqlParameter("@ID", request.RequestID));

            return result;
        }

        private QueryEngineExecutionMainSqlAndFormattingResult ReadMainSQLAndFormattingOnly(QueryEngineExecutionRequest request)
        {
            var result = default(QueryEngineExecutionMainSqlAndFormattingResult);

            ExecuteCommandAsReader("select Result, ResultText, MainSQL, Formatting from Query where ID = @ID", sqlReader =>
            {
                EnsureQESuccessful(sqlReader);
                result = new QueryEngineExecutionMainSqlAndFormattingResult
                {
                    MainSQL = sqlReader["MainSQL"].ToString(),
                    Formatting = ExtractFormattingList(sqlReader)
                };
            }, new SqlParameter("@ID", request.RequestID));

            return result;
        }

        private static List<string> ExtractFormattingList(SqlDataReader queryEngineExecutionReader)
        {
            // "a|b||c" gives ["a","b","","c"]. An empty or NULL column gives a list holding one
            // empty string, never an empty list.
            return queryEngineExecutionReader["Formatting"].ToString().Split('|').ToList();
        }

        private static void EnsureQESuccessful(IDataReader sqlReader)
        {
            if (!sqlReader.Read())
            {
                throw new Exception("QE: No query result record.");
            }

            var result = (int) sqlReader["Result"];
            var resultText = sqlReader["ResultText"].ToString();
            // Any non-zero Result fails the call. ResultText is used as the message when it has
            // content; otherwise the code is reported.
            if (result != 0)
            {
                throw new Exception(!string.IsNullOrWhiteSpace(resultText) ? resultText : $"QE: Error {result} result returned.");
            }
        }

        private void ExecuteCommandAsReader(string sql, Action<SqlDataReader> readerAction, params SqlParameter[] parameters)
        {
            using var command = ConstructCommand(sql, parameters);
            // The reader is disposed as soon as the callback returns, so the callback must finish
            // all its reading before it returns.
            using var sqlReader = command.ExecuteReader();
            readerAction(sqlReader);
        }

        private SqlCommand ConstructCommand(string sql, params SqlParameter[] parameters)
        {
            // Convert.ToInt32 rounds half to even, so 30.5 s becomes 30 and 31.5 s becomes 32.
            // Anything under 0.5 s becomes 0, which SqlCommand treats as no time limit.
            var command = new SqlCommand(sql, DBConnection)
            {
                CommandTimeout = Convert.ToInt32(Timeout.TotalSeconds)
            };
            command.Parameters.AddRange(parameters);
            return command;
        }
        
        /// <summary>
        /// A single static logger is shared by every instance of this class.
        /// </summary>
        private static ILogger Logger { get; } = LogManager.GetCurrentClassLogger();
    }
}
